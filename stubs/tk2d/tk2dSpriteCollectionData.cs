// Stand-in for 2D Toolkit's tk2dSpriteCollectionData: a sprite collection, mapping sprite names to ids and back.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sprite collection. No collection asset exists here, so every collection is a blank
/// placeholder, and they all share one table that learns each sprite name it is asked for: the
/// game's sprite names come from its data tables, so any non-empty name resolves, and an id means
/// the same name on every sprite (the game passes ids between sprites, e.g. hair set from the
/// clothing sprite's id). A null or empty name is the one name no collection holds. Ids count from
/// 0 in the order the names are first asked for.
/// </summary>
public class tk2dSpriteCollectionData : MonoBehaviour
{
	private static readonly List<tk2dSpriteDefinition> _definitions = new List<tk2dSpriteDefinition>();
	private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

	/// <summary>The blank sprite at an id that no name has been given yet.</summary>
	private static readonly tk2dSpriteDefinition _blank = new tk2dSpriteDefinition();

	/// <summary>The id of the name (learned if new), or -1 for a null or empty name.</summary>
	internal static int GetSpriteIdByName(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return -1;
		}
		int id;
		if (!_ids.TryGetValue(name, out id))
		{
			id = _definitions.Count;
			tk2dSpriteDefinition definition = new tk2dSpriteDefinition();
			definition.name = name;
			_definitions.Add(definition);
			_ids.Add(name, id);
		}
		return id;
	}

	internal static tk2dSpriteDefinition GetDefinition(int id)
	{
		return id >= 0 && id < _definitions.Count ? _definitions[id] : _blank;
	}
}
