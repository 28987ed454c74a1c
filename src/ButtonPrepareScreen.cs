/*
 * The base entry for the prepare screen. Awake calls the virtual _OnAwake, which finds the Name,
 * Desc and Sprite children and wires the button click to the virtual _OnClick. Initialize and
 * SetText fill the labels and sprite, and a click reports the stored id to the string callback.
 */
using UnityEngine;

public class ButtonPrepareScreen : MonoBehaviour {

	protected string _id;
	protected UILabel lblName;
	protected UILabel lblDesc;
	protected tk2dSprite sprite;
	protected UIButton button;

	GenericCallback<string> _callback;
	//==============================
	// Mono
	//==============================	
	void Awake() {
		_OnAwake();
	}
	//==============================
	// External calls
	//==============================
	public virtual void _OnAwake() {
		lblName = transform.Find("Name").GetComponent<UILabel>();
		lblDesc = transform.Find("Desc").GetComponent<UILabel>();
		sprite = transform.Find("Sprite").GetComponent<tk2dSprite>();
		button = transform.GetComponent<UIButton>();
		EventDelegate.Add(button.onClick, _OnClick);
	}

	public virtual void Initialize(string id, string name, string spriteName, string desc, GenericCallback<string> cb) {
		_id = id;
		lblName.text = name;
		lblDesc.text = desc;
		// A null name hides the tk2d sprite. A later non-null name sets the sprite but does not
		// reactivate it.
		if(spriteName == null) {
			sprite.gameObject.SetActive(false);
		} else {
			sprite.SetSprite(sprite.GetSpriteIdByName(spriteName));
		}
		_callback = cb;
	}

	public void SetCallback(GenericCallback<string> cb) {
		_callback = cb;
	}

	public virtual void SetText(string id, string name, string spriteName, string desc) {
		_id = id;
		lblName.text = name;
		lblDesc.text = desc;
		if(spriteName == null) {
			sprite.gameObject.SetActive(false);
		} else {
			sprite.SetSprite(sprite.GetSpriteIdByName(spriteName));
		}
	}

	public string GetId() {
		return _id;
	}

	/// <summary>
	/// Subclasses override this to send themselves instead of the id.
	/// </summary>
	public virtual void _OnClick() {
		if(_callback != null) {
			_callback.Invoke(_id);
		}
	}
}
