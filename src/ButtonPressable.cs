/*
 * A UIButton that tells a hold from a tap. A press starts a 0.25 second check that fires the press
 * callback only if the button is still held. A release cancels that check and always fires the
 * release callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ButtonPressable : UIButton {
	VoidCallback _pressCallback = null;
	VoidCallback _releaseCallback = null;
	bool _isDragging = false;
	Coroutine _pressCheck = null;
	//==============================
	//==============================
	public void SetPressCallbacks(VoidCallback pressCb, VoidCallback releaseCb) {
		_pressCallback = pressCb;
		_releaseCallback = releaseCb;
	}
	//==============================
	// UI Events
	//==============================
	protected override void OnPress(bool isPressed) {
		if(isPressed) {
			_isDragging = true;
			_pressCheck = base.StartCoroutine(_DelayPressCheck());
		} else {
			_isDragging = false;
			// Stops the running check started by the last press.
			if(_pressCheck != null) {
				base.StopCoroutine(_pressCheck);
				_pressCheck = null;
			}

			if(_releaseCallback != null) {
				_releaseCallback.Invoke();
			}
		}
	}
	// COROUTINE
	 IEnumerator  _DelayPressCheck()
    {
		// A release at 0.1 s stops this coroutine, so only the release callback runs. A 1 s hold
		// fires press at 0.25 s and release at 1 s.
		yield return new WaitForSeconds(0.25f);
		if(_isDragging) {
			if(_pressCallback != null) {
				_pressCallback.Invoke();
			}
		}
   }
}
