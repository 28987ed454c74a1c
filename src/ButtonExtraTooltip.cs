/*
 * Shows a text tooltip on a background that sizes to fit the text, then fades in with iTween. Show
 * fills and places it, then tweens alpha from 0 to 1 over f seconds after a delay of d seconds,
 * calling _UpdateTooltip on each step and _CompleteTooltip at the end. ForceAlpha sets a fixed
 * alpha at once. Hide stops any tween and makes the tooltip transparent.
 */
using UnityEngine;

public class ButtonExtraTooltip : MonoBehaviour {

	protected tk2dTextMesh _text;
	protected tk2dSlicedSprite _bg;

	protected TweenAlpha _tweenBg;
	protected TweenAlpha _tweenText;
	
	private void Awake() {
		_text = this.gameObject.GetComponent<tk2dTextMesh>();
		_bg = this.transform.Find("BG").GetComponent<tk2dSlicedSprite>();
	}
	
	private void Start () {
		this.Hide();
	}

	protected void _InitShow(string msg, Vector3 worldPos) {
		_text.text = msg;
		
		// position
		this.transform.localPosition = GuiGlobals.Instance.GetExtraCamera().transform.InverseTransformPoint(worldPos);
		
		// The background takes the text's estimated bounds plus 4 units on each side, so text of
		// 40×10 gives 48×18.
		_bg.dimensions = (Vector2)_text.GetEstimatedMeshBoundsForString(msg).size;
		_bg.dimensions += new Vector2(8,8);
	}

	public void Show(string msg, Vector3 worldPos, float f = 0.1f, float d = 1.0f) {
		if (msg == null) {
			return;
		}
		_InitShow(msg,worldPos);
		// Stopping first keeps an earlier fade from running alongside the new one.
		iTween.Stop(gameObject);
		iTween.ValueTo(gameObject, iTween.Hash("from",0.0f,"to",1.0f, "time", f, "delay", d, "onupdatetarget", gameObject, "onupdate", "_UpdateTooltip", "oncomplete", "_CompleteTooltip"));

	}

	public void ForceAlpha(string msg, Vector3 worldPos, float alpha) {
		_InitShow(msg,worldPos);

		_UpdateTooltip(alpha);
	}

	public virtual void Hide() {
		if (this == null) {
			HelperGlobals.Instance.SendMessage("Trying to call ButtonExtraTooltip",Constants.DebugType.Error);
			return;
		}
		iTween.Stop(gameObject);
		_UpdateTooltip(0.0f);
	}

	protected void _UpdateTooltip(float alpha) {
		_text.color = new Color(1.0f,1.0f,1.0f,alpha);
		_bg.color = new Color(1.0f,1.0f,1.0f,alpha);
	}

	protected void _CompleteTooltip() {
		_UpdateTooltip(1.0f);
	}
}
