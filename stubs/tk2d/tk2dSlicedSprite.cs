// Stand-in for 2D Toolkit's tk2dSlicedSprite: a nine-sliced sprite stretched to its dimensions.
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
	/// <summary>The stretched size in pixels.</summary>
	public Vector2 dimensions = new Vector2(50f, 50f);
}
