/*
 * Wraps an NGUI UIButton and its child Label, so enabling or disabling the button also recolours
 * the label with the set colour. Awake exposes the button's own onClick list through the public
 * field, so delegates added there reach the UIButton.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonObject : MonoBehaviour {

	private UILabel _label;
	private UIButton _button;

	public List<EventDelegate> onClick;

	public Color _disabledColor = Color.gray;
	public Color _enabledColor = Color.white;

	// Use this for initialization
	private void Awake() {
		_label = this.transform.Find("Label").GetComponent<UILabel>();
		_button = this.GetComponent<UIButton>();
		onClick = _button.onClick;
	}
	
	// Update is called once per frame
	private void Update () {
	}
	
	public void SetDisabledColor(Color c) {
		_disabledColor = c;
	}
	
	public void SetEnabledColor(Color c) {
		_enabledColor = c;
	}

	public void SetDisabledEnabledColors(Color d, Color e) {
		_disabledColor = d;
		_enabledColor = e;
	}

	/// <summary>
	/// Colours changed through the setters show only on the next Enable call.
	/// </summary>
	public void Enable(bool b = true) {
		_button.isEnabled = b;
		EnableLabel(b);
	}

	private void EnableLabel(bool b) {
		if (!b) {
			_label.color = _disabledColor;
		} else {
			_label.color = _enabledColor;
		}
	}
	
	private void OnPress(bool isPressed) {
		if (isPressed) {
		} else {
		}
	}
}
