using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Dresses the battle stage: the background and ground sprites of the dungeon, and copies of its
/// props along the way. BattleManager hands it one PropProperty per prop id, then asks it to
/// create them.
/// </summary>
public class ScenePropManager : MonoBehaviour
{
	public tk2dSprite m_PropTemplate;

	private List<PropProperty> _props = new List<PropProperty>();

	public void AddProp(PropProperty prop)
	{
		_props.Add(prop);
	}

	public void SetBackgroundTexture(string spriteName)
	{
		transform.Find("Background").GetComponent<tk2dTiledSprite>().SetSprite(spriteName);
	}

	public void SetGroundTexture(string spriteName)
	{
		transform.Find("Ground").GetComponent<tk2dTiledSprite>().SetSprite(spriteName);
	}

	/// <summary>
	/// Each prop's copies stand in a row ahead of this object, each a random spacing (between the
	/// prop's minimum and maximum) after the one before.
	/// </summary>
	public void CreateAllProps()
	{
		foreach (PropProperty prop in _props)
		{
			float x = 0;
			for (int i = 0; i < prop.count; i++)
			{
				x += Random.Range(prop.minSpacing, prop.maxSpacing + 1);

				tk2dSprite copy = Instantiate(m_PropTemplate, transform.position + new Vector3(x, 0, 0), Quaternion.identity) as tk2dSprite;
				copy.transform.parent = transform;
				copy.SetSprite(prop.propId);
			}
		}
	}
}
