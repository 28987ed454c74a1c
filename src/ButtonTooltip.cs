/*
 * A fading tooltip. ShowTooltip sets the text, moves to a world point and uses iTween to drive the
 * sprite's alpha from 0 to 1. HideTooltip fades it back over 0.1 s and then runs the complete
 * callback. ForceHide stops the tweens and clears the alpha at once, with no callback.
 */
using UnityEngine;

public class ButtonTooltip : MonoBehaviour {

	UISprite _sprite;
	UILabel _label;
	VoidCallback _beginCallback;
	VoidCallback _completeCallback;

	void Awake() {
		_sprite = transform.GetComponent<UISprite>();
		_label = transform.Find("Label").GetComponent<UILabel>();
	}
	//==============================
	//==============================
	void _SetAlpha(float f) {
		// Only the sprite's color changes: it resets to white with the given alpha, replacing any
		// tint.
		_sprite.color = new Color(1f,1f,1f, f);
	}

	public void ForceHide() {
		iTween.Stop(gameObject);
		_SetAlpha(0f);
	}
	//==============================
	//==============================
	void _UpdateTooltip(float value) {
		_SetAlpha(value);
	}
	//==============================
	//==============================
	public void InitTooltip(VoidCallback bcb, VoidCallback ccb, float f=.25f) {
		_beginCallback = bcb;
		_completeCallback = ccb;
	}
	//==============================
	//==============================
	public void ShowTooltip(string msg, Vector3 worldPos, float f=.25f) {
		_label.text = msg;
		// Places this transform at the given world point.
		transform.position = worldPos;
		// iTween calls the onupdate method by name on this object, so renaming _UpdateTooltip
		// breaks the fade. The 0.15 s delay comes before the f-second fade.
		iTween.ValueTo(gameObject, iTween.Hash( "from", 0f, "to", 1.0f, "time", f, "delay", 0.15f, "onupdate", "_UpdateTooltip"));
	}
	//==============================
	//==============================
	public void HideTooltip() {
		// The oncomplete method is also called by name, so it must stay _CompleteTooltip for the
		// complete callback to fire.
		iTween.ValueTo(gameObject, iTween.Hash( "from", 1.0f, "to", 0f, "time", 0.1f, "delay", 0.15f,"onupdate", "_UpdateTooltip", "oncomplete", "_CompleteTooltip"));
	}
	//==============================
	//==============================
	void _BeginTooltip() {
		if(_beginCallback != null) {
			_beginCallback.Invoke();
		}
	}
	//==============================
	//==============================
	void _CompleteTooltip() {
		if(_completeCallback != null) {
			_completeCallback.Invoke();
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
