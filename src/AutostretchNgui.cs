using UnityEngine;
using System.Collections;

/// <summary>
/// The full-screen black NGUI sprite of the scene transitions. It keeps itself stretched over the
/// screen and fades: a transition darkens the screen, runs its callback while all is black
/// (a scene change, a restart), and clears again, except the game over one, which stays black.
/// </summary>
public class AutostretchNgui : MonoBehaviour
{
	/// <summary>
	/// Seconds of a fade, one way.
	/// </summary>
	private const float FADE = 0.5f;
	private const float SLOW_FADE = 1.0f;
	private const float GAME_OVER_FADE = 2.0f;

	private UIWidget _widget;
	private int _width;
	private int _height;

	void Awake()
	{
		_widget = GetComponent<UIWidget>();
		_Stretch();
	}

	void Update()
	{
		if (_width != Screen.width || _height != Screen.height)
		{
			_Stretch();
		}
	}

	private void _Stretch()
	{
		_width = Screen.width;
		_height = Screen.height;
		_widget.SetDimensions(_width, _height);
	}

	private void _SetAlpha(float alpha)
	{
		_widget.color = new Color(0f, 0f, 0f, alpha);
	}

	public void OneAlpha()
	{
		StopAllCoroutines();
		_SetAlpha(1f);
	}

	public void ZeroAlpha()
	{
		StopAllCoroutines();
		_SetAlpha(0f);
	}

	/// <summary>
	/// Darkens, runs the callback, clears.
	/// </summary>
	public void DoFadeTransition(VoidCallback cb)
	{
		_StartFade(_Fade(FADE, cb, FADE));
	}

	/// <summary>
	/// As DoFadeTransition, slower (the ending day).
	/// </summary>
	public void DoFadeTransition2(VoidCallback cb)
	{
		_StartFade(_Fade(SLOW_FADE, cb, SLOW_FADE));
	}

	/// <summary>
	/// For a screen already made black: runs the callback, then clears.
	/// </summary>
	public void DoFadeTransition3(VoidCallback cb)
	{
		_StartFade(_Fade(0f, cb, SLOW_FADE));
	}

	/// <summary>
	/// Darkens slowly, runs the callback and stays black.
	/// </summary>
	public void DoFadeTransitionGameOver(VoidCallback cb)
	{
		_StartFade(_Fade(GAME_OVER_FADE, cb, -1f));
	}

	/// <summary>
	/// Darkens slowly, runs the callback, clears.
	/// </summary>
	public void DoFadeTransitionGameOver2(VoidCallback cb)
	{
		_StartFade(_Fade(GAME_OVER_FADE, cb, FADE));
	}

	private void _StartFade(IEnumerator fade)
	{
		StopAllCoroutines();
		StartCoroutine(fade);
	}

	/// <summary>
	/// A fade of 0 seconds starts black; a negative clearing time stays black.
	/// </summary>
	private IEnumerator _Fade(float darken, VoidCallback cb, float clear)
	{
		for (float t = 0f; t < darken; t += Time.deltaTime)
		{
			_SetAlpha(t / darken);
			yield return null;
		}
		_SetAlpha(1f);

		if (cb != null)
		{
			cb();
		}

		if (clear < 0f)
		{
			yield break;
		}
		for (float t = 0f; t < clear; t += Time.deltaTime)
		{
			_SetAlpha(1f - t / clear);
			yield return null;
		}
		_SetAlpha(0f);
	}
}
