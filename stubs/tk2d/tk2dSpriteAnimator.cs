// Stand-in for 2D Toolkit's tk2dSpriteAnimator: plays clips on the sprite of its object.
using UnityEngine;

/// <summary>
/// Plays clips on the sprite of its object. No animation asset exists here, so every clip is a
/// blank placeholder with no frames: playing or stopping it leaves the sprite that the code set.
/// </summary>
public class tk2dSpriteAnimator : MonoBehaviour
{
	/// <summary>A blank clip for the name.</summary>
	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		return new tk2dSpriteAnimationClip();
	}

	public void Play()
	{
	}

	public void Play(string name)
	{
	}

	public void Play(tk2dSpriteAnimationClip clip)
	{
	}

	public void StopAndResetFrame()
	{
	}
}
