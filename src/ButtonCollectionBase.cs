using UnityEngine;

/// <summary>
/// An entry of the collections pane (quests, boosts, dungeons): name, description, icon and a
/// line of extra text. A click passes the entry's id to the pane's callback.
/// </summary>
public class ButtonCollectionBase : MonoBehaviour
{
	protected string _id;
	protected GenericCallback<string> _clickCallback;

	protected UILabel _labelName;
	protected UILabel _labelDesc;
	protected UILabel _labelExtra;
	protected UIButton _button;

	private void Awake()
	{
		_labelName = transform.Find("Name").GetComponent<UILabel>();
		_labelDesc = transform.Find("Desc").GetComponent<UILabel>();
		_labelExtra = transform.Find("Label").GetComponent<UILabel>();
		_button = GetComponent<UIButton>();
		EventDelegate.Add(_button.onClick, _OnClick);
	}

	/// <summary>
	/// The icon is an NGUI sprite; enable says whether the entry can be clicked.
	/// </summary>
	public void SetInfo(string id, string name, string desc, string spriteName, string extraText, GenericCallback<string> clickCallback, bool enable)
	{
		_SetTexts(id, name, desc, extraText, clickCallback);

		UISprite sprite = transform.Find("Sprite").GetComponent<UISprite>();
		sprite.spriteName = spriteName;
		sprite.MakePixelPerfect();

		EnableButton(enable);
	}

	public void EnableButton(bool enable)
	{
		_button.isEnabled = enable;
	}

	protected void _SetTexts(string id, string name, string desc, string extraText, GenericCallback<string> clickCallback)
	{
		_id = id;
		_labelName.text = name;
		_labelDesc.text = desc;
		_labelExtra.text = extraText;
		_clickCallback = clickCallback;
	}

	private void _OnClick()
	{
		if (_clickCallback != null)
		{
			_clickCallback(_id);
		}
	}
}
