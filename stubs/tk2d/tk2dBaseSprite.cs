// Stand-in for 2D Toolkit's tk2dBaseSprite: the base of sprites, keeping the sprite, colour and scale set on it (nothing is drawn).
using UnityEngine;

/// <summary>
/// A sprite of a collection (see tk2dSpriteCollectionData for the names it knows). It keeps its
/// sprite id, colour and scale; FlipX is the sign of scale.x. The placeholder art has no size, so
/// its bounds are empty.
/// </summary>
public abstract class tk2dBaseSprite : MonoBehaviour
{
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public int spriteId;

	public bool FlipX
	{
		get { return scale.x < 0f; }
		set { scale.x = value ? -System.Math.Abs(scale.x) : System.Math.Abs(scale.x); }
	}

	public tk2dSpriteDefinition CurrentSprite
	{
		get { return tk2dSpriteCollectionData.GetDefinition(spriteId); }
	}

	/// <summary>The id of the sprite with this name, or 0 (the first sprite) for a name the collection doesn't hold.</summary>
	public int GetSpriteIdByName(string name)
	{
		return Mathf.Max(tk2dSpriteCollectionData.GetSpriteIdByName(name), 0);
	}

	public void SetSprite(int newSpriteId)
	{
		spriteId = newSpriteId;
	}

	/// <summary>Shows the sprite with this name; for a name the collection doesn't hold it logs an error, keeps the sprite and returns false.</summary>
	public bool SetSprite(string spriteName)
	{
		int id = tk2dSpriteCollectionData.GetSpriteIdByName(spriteName);
		if (id < 0)
		{
			Debug.LogError("SetSprite: no sprite named \"" + spriteName + "\" in the collection of " + name);
			return false;
		}
		spriteId = id;
		return true;
	}

	/// <summary>Switches to another collection and shows its sprite with this name; collections share their names here.</summary>
	public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		return SetSprite(spriteName);
	}

	public Bounds GetBounds()
	{
		return new Bounds(Vector3.zero, Vector3.zero);
	}

	/// <summary>Scales the sprite to one texel a pixel; the placeholder art has no texels, so nothing changes.</summary>
	public void MakePixelPerfect()
	{
	}
}
