// Stand-in for NGUI's UIProgressBar: a bar that keeps its value between 0 and 1.
using UnityEngine;

/// <summary>A progress bar: it keeps its value (clamped to 0..1) and its alpha; nothing is drawn.</summary>
public class UIProgressBar : MonoBehaviour
{
	public float alpha = 1f;

	[SerializeField] float _value = 1f;

	public float value
	{
		get { return _value; }
		set { _value = Mathf.Clamp01(value); }
	}
}
