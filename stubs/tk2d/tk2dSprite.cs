// Stand-in for 2D Toolkit's tk2dSprite: a plain sprite (all it does is tk2dBaseSprite's).
public class tk2dSprite : tk2dBaseSprite
{
}
