// Stand-in for 2D Toolkit's tk2dSpriteAnimator: plays clips on the sprite of its object over game time.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays clips on the sprite of its object, showing each frame's sprite in turn at the clip's
/// frame rate. A clip played once stops on its last frame after its frames have shown, and then
/// <see cref="AnimationCompleted"/> is called. No animation asset exists here, so the library is a
/// blank placeholder that learns each clip name it is asked for, as a looping clip with no frames:
/// playing it leaves the sprite that the code set.
/// </summary>
public class tk2dSpriteAnimator : MonoBehaviour
{
	private static readonly Dictionary<string, tk2dSpriteAnimationClip> _library = new Dictionary<string, tk2dSpriteAnimationClip>();

	/// <summary>Called when a clip that isn't looping has shown all its frames.</summary>
	public System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

	private tk2dSpriteAnimationClip _clip;
	private bool _playing;
	private float _time;

	/// <summary>The clip with this name (learned if new), or null for a null or empty name.</summary>
	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		tk2dSpriteAnimationClip clip;
		if (!_library.TryGetValue(name, out clip))
		{
			clip = new tk2dSpriteAnimationClip();
			clip.name = name;
			_library.Add(name, clip);
		}
		return clip;
	}

	public bool IsPlaying(tk2dSpriteAnimationClip clip)
	{
		return _playing && _clip == clip;
	}

	/// <summary>Plays the current clip on from its frame.</summary>
	public void Play()
	{
		if (_clip != null)
		{
			_playing = true;
		}
	}

	public void Play(string name)
	{
		Play(GetClipByName(name));
	}

	/// <summary>Plays the clip from its first frame, unless it is the one playing already.</summary>
	public void Play(tk2dSpriteAnimationClip clip)
	{
		if (clip == null || IsPlaying(clip))
		{
			return;
		}
		_clip = clip;
		_playing = true;
		_time = 0f;
		_ShowFrame(0);
	}

	public void StopAndResetFrame()
	{
		_playing = false;
		_time = 0f;
		if (_clip != null)
		{
			_ShowFrame(0);
		}
	}

	private void Update()
	{
		if (!_playing || _clip.frames.Length == 0)
		{
			return;
		}
		_time += Time.deltaTime;
		int frame = (int)(_time * _clip.fps);
		if (_clip.loop)
		{
			_ShowFrame(frame % _clip.frames.Length);
		}
		else if (frame < _clip.frames.Length)
		{
			_ShowFrame(frame);
		}
		else
		{
			_ShowFrame(_clip.frames.Length - 1);
			_playing = false;
			if (AnimationCompleted != null)
			{
				AnimationCompleted(this, _clip);
			}
		}
	}

	private void _ShowFrame(int frame)
	{
		tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
		if (frame < _clip.frames.Length && sprite != null)
		{
			sprite.SetSprite(_clip.frames[frame]);
		}
	}
}
