// Stand-in for 2D Toolkit's tk2dSpriteAnimationClip: a named run of sprite frames played at a frame rate.
/// <summary>
/// A clip: the sprite ids of its frames, shown <see cref="fps"/> a second; a looping clip starts
/// over after its last frame, a clip played once stops on it.
/// </summary>
public class tk2dSpriteAnimationClip
{
	public string name;
	public int[] frames = new int[0];
	public float fps = 30f;
	public bool loop = true;
}
