// Stand-in for 2D Toolkit's tk2dSpriteAnimationClip: a named run of sprite frames (no animation asset exists here, so a clip is a blank placeholder).
public class tk2dSpriteAnimationClip
{
}
