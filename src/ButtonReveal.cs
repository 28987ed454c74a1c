/*
 * A slide-in message panel on top of ContainerPictureMessage. Show activates it and tweens it to
 * the end position over 0.5 s. With hide set, it starts below, waits the delay, slides back down
 * and destroys itself. Otherwise it pauses the shop, plays a sound and waits for the inherited
 * back button, which walks a conversation chain by _nextId before closing. Both endings invoke the
 * stored callback before the object is destroyed.
 */
using UnityEngine;

public class ButtonReveal : ContainerPictureMessage {//Pops up when there's a level up (recipe unlock/new monster, etc)
	VoidCallback _cb;
	string _nextId;
	Vector3 _startPos = new Vector3(0f,-100f,0f);
	Vector3 _endPos = new Vector3(0f, 12f, 0f);
	Vector3 _endPosNonHidden = new Vector3(0f, 0f,0f);
	Vector3 _endPosHidden = new Vector3(0f, -21f, 0f);
	bool _isAuto = false;
	float _delay = 2f;
	//==============================
	// External calls
	//==============================
	public override void _OnAwake() {
		base._OnAwake();
		base._OnStart();
	}
	public override void _OnStart() {
		base.transform.localPosition = _startPos;
	}

	public void SetCallback(VoidCallback cb) {
		_cb = cb; 
	}

	public void SetNextId(string next_id) {
		_nextId = next_id;
	}

	/// <summary>
	/// The delay only sets the hide path's wait before sliding out. SetAuto() makes it 4 s, up from
	/// the default of 2.
	/// </summary>
	public void SetAuto(bool b=true, float delay=4f) {
		_isAuto = b;
		_delay = delay;
	}

	public bool IsAuto() {
		return _isAuto;
	}

	public virtual void _OnShow() {}
	
	//==============================
	//==============================
	public void Show(bool hide=false, float delay=2.5f) {//Hide = true means only show top portion
		
		base.gameObject.SetActive(true);
		if(hide) {
			base.transform.localPosition = _startPos;
		} else {
			GuiGlobals.Instance.PauseShop();
			// The panel jumps straight to the end, so the tween that follows covers no distance
			// and only schedules the finish handler.
			base.transform.localPosition = _endPos;
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.ACHIEVEMENT, SFXEntry.Place.None);//Can switch to something else
		}
		TweenPosition t = TweenPosition.Begin(base.gameObject, 0.5f, _endPos);
		if(hide) {
			EventDelegate.Add(t.onFinished, _SlowHide);
		} else {
			EventDelegate.Add(t.onFinished, _SetUpNextMessage);
		}
		// Runs right after the tween starts, not when it finishes.
		_OnShow();
	}

	protected void _SlowHide() {
		TweenPosition t = base.gameObject.AddComponent<TweenPosition>();
		t.delay = _delay;
		t.from = _endPos;
		t.to = _startPos;
		t.duration = .5f;
		EventDelegate.Add(t.onFinished, _ResetTweenHide);
		t.PlayForward();
	}

	protected void _SetUpNextMessage() {
		_backButton.gameObject.SetActive(true);
	}
	
	protected void _ResetTween() {		
		base.gameObject.SetActive(false);
		if(_cb != null) {
			_cb.Invoke();
		}
		// The callback runs while the object is inactive but before it is destroyed.
		DestroyImmediate(base.gameObject);
	}

	protected void _ResetTweenHide() {		
		base.gameObject.SetActive(false);
		if(_cb != null) {
			_cb.Invoke();
		}
		Destroy(base.gameObject);
	}

	public override void SetMessage (string s)
	{
		_label.text = s;
	}

	public override void _OnBack ()
	{
		if(_nextId != null) {
			// Each back press shows the next conversation and advances _nextId. A conversation
			// whose NextId is null makes the following press close the panel.
			ConversationData conversation = DataGlobals.Instance.GetCoversationData(_nextId);
			SetPictureMessage(conversation.Text, conversation.SpriteName, conversation.Name);
			_nextId = conversation.NextId;
		} else {
			_ResetTween();
		}
	}
}
