// Stand-in for 2D Toolkit's tk2dTiledSprite: a sprite repeated to fill its dimensions.
using UnityEngine;

public class tk2dTiledSprite : tk2dBaseSprite
{
	/// <summary>The filled size in pixels.</summary>
	public Vector2 dimensions = new Vector2(50f, 50f);
}
