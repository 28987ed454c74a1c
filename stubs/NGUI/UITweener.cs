// Stand-in for NGUI's UITweener: the base of the tweens, which run over game time and then run their onFinished delegates.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tween from one value to another. While enabled it waits <see cref="delay"/> seconds, then
/// moves linearly over <see cref="duration"/> seconds; at the end it disables itself and runs
/// onFinished, which stays filled, so its delegates run again each time the tween finishes. The
/// time is game time (Time.deltaTime).
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private float _elapsed;

	/// <summary>Plays the tween on from where it is.</summary>
	public void PlayForward()
	{
		enabled = true;
	}

	/// <summary>Sets the tweened value at this fraction (0..1) of the way.</summary>
	protected abstract void OnUpdate(float factor);

	/// <summary>
	/// The tween of type T on the object (added if there is none), restarted from the start with
	/// this duration and enabled; its onFinished emptied, as NGUI's Begin resets it for the new run.
	/// </summary>
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		comp._elapsed = 0f;
		comp.duration = duration;
		comp.onFinished.Clear();
		comp.enabled = true;
		return comp;
	}

	private void Update()
	{
		_elapsed += Time.deltaTime;
		if (_elapsed < delay)
		{
			return;
		}
		float factor = duration > 0f ? Mathf.Clamp01((_elapsed - delay) / duration) : 1f;
		OnUpdate(factor);
		if (factor >= 1f)
		{
			enabled = false;
			EventDelegate.Execute(new List<EventDelegate>(onFinished));
		}
	}
}
