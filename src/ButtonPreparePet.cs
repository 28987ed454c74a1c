/*
 * A pet slot that works like the companion slot, but it overrides the virtual SetText. Any call
 * through the base type therefore also moves the image to the UISprite and hides the tk2d sprite.
 * The remove button is never toggled here.
 */
using UnityEngine;

public class ButtonPreparePet : ButtonPrepareScreen {
	private GenericCallback<ButtonPreparePet> _removeCallback;
	private GenericCallback<ButtonPreparePet> _addCallback;
	protected UIButton btnRemove;
	protected UISprite uiSprite;

	public override void _OnAwake() {
		uiSprite = transform.Find("UISprite").GetComponent<UISprite>();
		btnRemove = transform.Find("BackButton").GetComponent<UIButton>();
		EventDelegate.Add(btnRemove.onClick, _OnRemoveClick);
		base._OnAwake();
	}

	public override void SetText(string id, string name, string spriteName, string desc) {
		uiSprite.spriteName = spriteName;
		base.SetText(id, name, null, desc);
	}

	public void SetRemoveCallback(GenericCallback<ButtonPreparePet> cb) {
		_removeCallback = cb;
	}

	public void SetAddCallback(GenericCallback<ButtonPreparePet> cb) {
		_addCallback = cb;
	}

	void _OnRemoveClick() {
		if(_removeCallback != null) {
			_removeCallback.Invoke(this);
		}
	}

	/// <summary>
	/// Replaces the base click, sending this button instead of its id.
	/// </summary>
	public override void _OnClick() {
		if(_addCallback != null) {
			_addCallback.Invoke(this);
		}
	}
}
