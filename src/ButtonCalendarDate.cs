using UnityEngine;

/// <summary>
/// One day on the calendar page: the day's number, the icon of its event and the event's note,
/// which shows as a tooltip while the pointer is over the day. Today's number is highlighted.
/// </summary>
public class ButtonCalendarDate : MonoBehaviour
{
	private UILabel _label;
	private UISprite _sprite;
	private string _note;

	private Color _todayColor = Color.yellow;
	private Color _otherDayColor = Color.white;

	private void Awake()
	{
		_label = transform.Find("Label").GetComponent<UILabel>();
		_sprite = transform.Find("Sprite").GetComponent<UISprite>();
	}

	public void SetText(string day, string note)
	{
		_label.text = day;
		_note = note;
	}

	public void ShowSprite(string spriteName)
	{
		_sprite.spriteName = spriteName;
		_sprite.gameObject.SetActive(true);
	}

	public void HideSprite()
	{
		_sprite.gameObject.SetActive(false);
	}

	public void SetToday(bool isToday)
	{
		_label.color = isToday ? _todayColor : _otherDayColor;
	}

	/// <summary>
	/// NGUI sends OnHover; a day without a note shows no tooltip.
	/// </summary>
	void OnHover(bool isOver)
	{
		if (isOver && _note != null && _note != string.Empty)
		{
			GuiGlobals.Instance.Show2DTooltip(_note, HelperGlobals.Instance.GetExtraCameraWorldPos());
		}
		else
		{
			GuiGlobals.Instance.ForceHide2DTooltip();
		}
	}
}
