using UnityEngine;

/// <summary>
/// Plays its object once as it is shown: the scale grows out and comes back (a ping-pong), then
/// the finish callback runs, which the phase banners use to hide themselves.
/// </summary>
public class AutoPingPong : MonoBehaviour
{
	/// <summary>
	/// Seconds for each way.
	/// </summary>
	public float m_Duration = 1.0f;
	/// <summary>
	/// How much larger the object grows at the turn, e.g. 0.1 is 10%.
	/// </summary>
	public float m_Growth = 0.1f;

	private VoidCallback _finishCallback;
	private Vector3 _baseScale;
	private float _elapsed;
	private bool _isPlaying = false;

	public void SetFinishCallback(VoidCallback cb)
	{
		_finishCallback = cb;
	}

	void Awake()
	{
		_baseScale = transform.localScale;
	}

	void OnEnable()
	{
		_elapsed = 0f;
		_isPlaying = true;
	}

	void Update()
	{
		if (!_isPlaying)
		{
			return;
		}

		_elapsed += Time.deltaTime;
		// 0 to 1 on the way out, back to 0 on the way in.
		float t = _elapsed < m_Duration ? _elapsed / m_Duration : 2f - _elapsed / m_Duration;
		transform.localScale = _baseScale * (1f + m_Growth * Mathf.Clamp(t, 0f, 1f));

		if (_elapsed >= 2f * m_Duration)
		{
			_isPlaying = false;
			transform.localScale = _baseScale;
			if (_finishCallback != null)
			{
				_finishCallback();
			}
		}
	}
}
