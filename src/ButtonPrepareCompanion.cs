/*
 * A companion slot on the prepare screen. Its image goes in a UISprite, and the base tk2d sprite
 * is hidden by passing a null sprite name. The main click goes to an add callback and the
 * BackButton click to a remove callback, and each receives this button. showClose lets callers
 * hide the remove button.
 */
using UnityEngine;

public class ButtonPrepareCompanion : ButtonPrepareScreen {
	private GenericCallback<ButtonPrepareCompanion> _removeCallback;
	private GenericCallback<ButtonPrepareCompanion> _addCallback;
	protected UIButton btnRemove;
	protected UISprite uiSprite;

	public override void _OnAwake() {
		uiSprite = transform.Find("UISprite").GetComponent<UISprite>();
		btnRemove = transform.Find("BackButton").GetComponent<UIButton>();
		EventDelegate.Add(btnRemove.onClick, _OnRemoveClick);
		// The base setup wires the main click to the overridden _OnClick, so the base string
		// callback is bypassed.
		base._OnAwake();
	}

	public void SetText(string id, string name, string spriteName, string desc, bool showClose=true) {
		uiSprite.spriteName = spriteName;
		base.SetText(id, name, null, desc);
		btnRemove.gameObject.SetActive(showClose);
	}

	public void SetRemoveCallback(GenericCallback<ButtonPrepareCompanion> cb) {
		_removeCallback = cb;
	}

	public void SetAddCallback(GenericCallback<ButtonPrepareCompanion> cb) {
		_addCallback = cb;
	}

	void _OnRemoveClick() {
		if(_removeCallback != null) {
			_removeCallback.Invoke(this);
		}
	}

	public override void _OnClick() {
		if(_addCallback != null) {
			_addCallback.Invoke(this);
		}
	}
}
