// Stand-in for NGUI's UIProgressBar: a bar whose value, kept between 0 and 1, runs its onChange delegates when it changes.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A progress bar: it keeps its value (clamped to 0..1) and its alpha; nothing is drawn.</summary>
public class UIProgressBar : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public float alpha = 1f;

	[SerializeField] float _value = 1f;

	public float value
	{
		get { return _value; }
		set
		{
			float clamped = Mathf.Clamp01(value);
			if (_value != clamped)
			{
				_value = clamped;
				EventDelegate.Execute(onChange);
			}
		}
	}
}
