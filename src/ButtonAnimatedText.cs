using UnityEngine;

/// <summary>
/// Floating text on the 2D camera (gold earned, battle damage): a text mesh with an optional
/// background that drifts in its style and fades out over its time, then reports that it is
/// done so its owner can remove it.
/// </summary>
public class ButtonAnimatedText : MonoBehaviour
{
	public enum AnimationStyle
	{
		DownToUp,
	}

	/// <summary>
	/// Units the text rises over its whole time.
	/// </summary>
	private const float RISE = 20f;

	private tk2dTextMesh _text;
	private tk2dSlicedSprite _bg;

	private GenericCallback<ButtonAnimatedText> _doneCallback;
	private float _time;
	private float _elapsed;
	private bool _isShowing = false;
	private Vector3 _startPos;

	private void Awake()
	{
		_text = this.gameObject.GetComponent<tk2dTextMesh>();
		_bg = this.transform.Find("BG").GetComponent<tk2dSlicedSprite>();
	}

	public void HideBG()
	{
		_bg.gameObject.SetActive(false);
	}

	public void Show(string msg, GenericCallback<ButtonAnimatedText> doneCallback, float time, AnimationStyle style)
	{
		_text.text = msg;
		// The background is sized to the text bounds plus 4 units on each side, as the tooltip's.
		_bg.dimensions = (Vector2)_text.GetEstimatedMeshBoundsForString(msg).size;
		_bg.dimensions += new Vector2(8, 8);

		_doneCallback = doneCallback;
		_time = time;
		_elapsed = 0f;
		_startPos = transform.localPosition;
		_isShowing = true;
	}

	private void Update()
	{
		if (!_isShowing)
		{
			return;
		}

		_elapsed += Time.deltaTime;
		float t = Mathf.Clamp(_elapsed / _time, 0f, 1f);

		// DownToUp: rises from where it was shown and fades out as it goes.
		transform.localPosition = _startPos + new Vector3(0f, RISE * t, 0f);
		_text.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - t);
		_bg.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - t);

		if (_elapsed >= _time)
		{
			_isShowing = false;
			if (_doneCallback != null)
			{
				_doneCallback(this);
			}
		}
	}
}
