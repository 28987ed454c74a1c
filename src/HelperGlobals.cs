using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// Plain class rather than a component, reached through Instance, so it works while DataGlobals is
/// still loading and before any scene object exists. It holds the game's log, the parsers for the
/// data tables' cells, colour and camera helpers, the texts the menus show, the save file's
/// encoding and the bridge to the scene's SteamController.
/// </summary>
public class HelperGlobals
{
	#region Variables
	/// <summary>
	/// Found on first use while Steam runs; looked up again once it has been destroyed.
	/// </summary>
	private SteamController _steamController;

	private static readonly string[] _maleNames = { "Aldric", "Bram", "Cedric", "Dorian", "Edmund", "Finn", "Gareth", "Hugo", "Ivor", "Jasper", "Leif", "Milo", "Osric", "Rowan", "Tobin" };
	private static readonly string[] _femaleNames = { "Ada", "Brynn", "Celia", "Dahlia", "Elin", "Freya", "Greta", "Hazel", "Iris", "Juna", "Lena", "Mira", "Nell", "Rosalind", "Tess" };
	#endregion //Variables

	#region Singleton
	static HelperGlobals instance;

	/// <summary>
	/// Created on first access; it needs no Init.
	/// </summary>
	public static HelperGlobals Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new HelperGlobals();
			}
			return instance;
		}
	}
	#endregion //Singleton

	#region Logging
	/// <summary>
	/// The game's log: messages and to-dos go to Debug.Log, warnings to Debug.LogWarning and errors
	/// to Debug.LogError.
	/// </summary>
	public void SendMessage(string message, Constants.DebugType type)
	{
		switch (type)
		{
		case Constants.DebugType.Warning:
			Debug.LogWarning(message);
			break;
		case Constants.DebugType.Error:
			Debug.LogError(message);
			break;
		case Constants.DebugType.ToDo:
			Debug.Log("TODO: " + message);
			break;
		default:
			Debug.Log(message);
			break;
		}
	}
	#endregion //Logging

	#region Parsing
	/// <summary>
	/// Splits a table cell such as "a;b;c". A blank cell arrives as null and gives an empty list.
	/// </summary>
	public List<string> ParseList(string data, char separator = ';')
	{
		List<string> list = new List<string>();
		if (string.IsNullOrEmpty(data)) return list;

		list.AddRange(data.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries));
		return list;
	}

	/// <summary>
	/// Splits a cell such as "1;2;3" into numbers; a blank cell gives an empty list.
	/// </summary>
	public List<int> ParseIntList(string data, char separator = ';')
	{
		List<int> list = new List<int>();
		foreach (string entry in ParseList(data, separator))
		{
			list.Add(int.Parse(entry));
		}
		return list;
	}

	/// <summary>
	/// Reads a cell such as "attack:2;defense:5" into a table, keys as written unless lowerCaseKeys;
	/// a blank cell gives an empty table. A key given twice keeps its last value.
	/// </summary>
	public Dictionary<string, int> ParseStringIntTable(string data, bool lowerCaseKeys = false, char entrySeparator = ';', char keyValueSeparator = ':')
	{
		Dictionary<string, int> table = new Dictionary<string, int>();
		foreach (string entry in ParseList(data, entrySeparator))
		{
			string[] pair = entry.Split(keyValueSeparator);
			string key = pair[0].Trim();
			if (lowerCaseKeys) key = key.ToLower();
			table[key] = int.Parse(pair[1]);
		}
		return table;
	}
	#endregion //Parsing

	#region Collections
	/// <summary>
	/// Always a new list, holding each entry of source the given number of times in a row.
	/// </summary>
	public List<T> CopyList<T>(List<T> source, int times = 1)
	{
		List<T> copy = new List<T>();
		foreach (T item in source)
		{
			for (int i = 0; i < times; i++)
			{
				copy.Add(item);
			}
		}
		return copy;
	}
	#endregion //Collections

	#region Unity
	/// <summary>
	/// Hides, detaches and destroys every child, so a grid rebuilt in the same frame counts only
	/// the new children (Destroy itself waits for the end of the frame).
	/// </summary>
	public void DestroyAllChildren(Transform parent)
	{
		List<Transform> children = new List<Transform>();
		foreach (Transform child in parent)
		{
			children.Add(child);
		}
		foreach (Transform child in children)
		{
			child.gameObject.SetActive(false);
			child.parent = null;
			UnityEngine.Object.Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// The mouse's position in the world of the extra (2D UI) camera, plus offset: where the hover
	/// tooltips go.
	/// </summary>
	public Vector3 GetExtraCameraWorldPos(Vector3 offset = default(Vector3))
	{
		return GuiGlobals.Instance.GetExtraCamera().ScreenToWorldPoint(Input.mousePosition) + offset;
	}

	/// <summary>
	/// The screen position of a shop object as the shop's main camera sees it.
	/// </summary>
	public Vector3 GetLocalShopWorldToScreen(Transform target)
	{
		return Camera.main.WorldToScreenPoint(target.position);
	}
	#endregion //Unity

	#region Color
	/// <summary>
	/// "rrggbb" (no '#', either case) to an opaque colour.
	/// </summary>
	public Color32 HexToColor(string hex)
	{
		byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		return new Color32(r, g, b, 255);
	}

	/// <summary>
	/// The colour as "rrggbb" in lower case, the form the hair colours are stored in.
	/// </summary>
	public string ColorToHex(Color32 color)
	{
		return color.r.ToString("x2") + color.g.ToString("x2") + color.b.ToString("x2");
	}
	#endregion //Color

	#region Other
	/// <summary>
	/// A random first name for 'm' or 'f' (anything but 'f' counts as male).
	/// </summary>
	public string GetRandomName(char gender)
	{
		string[] names = (gender == 'f') ? _femaleNames : _maleNames;
		return names[UnityEngine.Random.Range(0, names.Length)];
	}
	#endregion //Other

	#region UI text
	/// <summary>
	/// An item's augments (attack, defense, seed growth, …), what a seed grows into and its buff.
	/// </summary>
	public void UpdateEquipmentEffects(UILabel label, EquipmentData data)
	{
		StringBuilder text = new StringBuilder("[e68f8f]Item Effects[-]:");
		foreach (KeyValuePair<string, int> augment in data.GetAugments())
		{
			text.AppendFormat("\n  [efccad]{0}[-] {1}", _Readable(augment.Key), augment.Value);
		}

		string resultId = data.GetGrowthResultId();
		if (resultId != null)
		{
			text.AppendFormat("\n  [efccad]Grows into[-] {0}", _EquipmentName(resultId));
		}

		ConsumePower power = DataGlobals.Instance.GetConsumePowerById(data.consume_type);
		if (power != null)
		{
			text.AppendFormat("\n[e68f8f]Buff Bonus[-]:\n  -{0}", power.desc);
		}
		label.text = text.ToString();
	}

	/// <summary>
	/// A decoration's or outfit's stat points and the skills it grants while applied.
	/// </summary>
	public void UpdateDecorationText(UILabel label, DecorationData data)
	{
		StringBuilder text = new StringBuilder("[e68f8f]Decoration Effects[-]:");
		foreach (KeyValuePair<string, int> point in data.Points)
		{
			text.AppendFormat("\n  [efccad]{0}[-] +{1}", _Readable(point.Key), point.Value);
		}
		foreach (string effect in data.Effects)
		{
			SkillData skillData = DataGlobals.Instance.GetSkillData(effect);
			if (skillData == null)
			{
				SendMessage(string.Format("Skill id {0} is invalid", effect), Constants.DebugType.Message);
				continue;
			}
			text.AppendFormat("\n  [efccad]{0}[-]\n  -{1}", skillData.name, skillData.desc);
		}
		label.text = text.ToString();
	}

	/// <summary>
	/// What a recipe takes (its base item and ingredients) and what it makes.
	/// </summary>
	public void UpdateRecipeText(UILabel label, RecipeData data)
	{
		StringBuilder text = new StringBuilder("[e68f8f]Materials[-]:");
		text.AppendFormat("\n  1x [efccad]{0}[-]", _EquipmentName(data.base_item));
		foreach (KeyValuePair<string, int> ingredient in data.GetIngredientTable())
		{
			text.AppendFormat("\n  {0}x [efccad]{1}[-]", ingredient.Value, _EquipmentName(ingredient.Key));
		}
		text.AppendFormat("\n[e68f8f]Makes[-]:\n  [efccad]{0}[-]", _EquipmentName(data.GetResultEquipmentId()));
		label.text = text.ToString();
	}

	/// <summary>
	/// The items a dungeon drops, its special (one-time) drops when showSpecialDrops, and its
	/// treasures.
	/// </summary>
	public string GetDungeonItemInfoString(DungeonData data, bool showSpecialDrops = true)
	{
		StringBuilder text = new StringBuilder("[e68f8f]Drops[-]:");
		if (data.drops.Count == 0)
		{
			text.Append("\n  [efccad]Anything you could find[-]");
		}
		foreach (string drop in data.drops)
		{
			text.AppendFormat("\n  [efccad]{0}[-]", _EquipmentName(drop));
		}
		if (showSpecialDrops && data.special_drops.Count > 0)
		{
			text.Append("\n[e68f8f]Special Drops[-]:");
			foreach (string drop in data.special_drops)
			{
				text.AppendFormat("\n  [efccad]{0}[-]", _EquipmentName(drop));
			}
		}
		if (data.Treasures.Count > 0)
		{
			text.Append("\n[e68f8f]Treasures[-]:");
			foreach (string treasure in data.Treasures.Keys)
			{
				text.AppendFormat("\n  [efccad]{0}[-]", _Readable(treasure));
			}
		}
		return text.ToString();
	}

	/// <summary>
	/// The enemies a dungeon holds, each once, and its boss.
	/// </summary>
	public string GetDungeonEnemyInfoString(DungeonData data)
	{
		StringBuilder text = new StringBuilder("[e68f8f]Enemies[-]:");
		List<string> listed = new List<string>();
		foreach (string enemy in data.enemies)
		{
			if (listed.Contains(enemy)) continue;
			listed.Add(enemy);
			text.AppendFormat("\n  [efccad]{0}[-]", _EnemyName(enemy));
		}
		if (data.boss != null)
		{
			text.AppendFormat("\n[e68f8f]Boss[-]:\n  [efccad]{0}[-]", _EnemyName(data.boss));
		}
		return text.ToString();
	}

	private string _EquipmentName(string id)
	{
		EquipmentData equipment = DataGlobals.Instance.GetEquipmentById(id);
		return equipment != null ? equipment.name : _Readable(id);
	}

	private string _EnemyName(string id)
	{
		EnemyData enemy = DataGlobals.Instance.GetEnemyDataById(id);
		return enemy != null ? enemy.name : _Readable(id);
	}

	/// <summary>
	/// A table key for a label: "attack_up" becomes "Attack up".
	/// </summary>
	private string _Readable(string key)
	{
		string text = key.Replace('_', ' ');
		return text.Length > 0 ? char.ToUpper(text[0]) + text.Substring(1) : text;
	}
	#endregion //UI text

	#region Steam/crypto
	/// <summary>
	/// The scene's SteamController while Steam runs; null when Steam is not running or no loaded
	/// scene holds one.
	/// </summary>
	private SteamController _GetSteamController()
	{
		if (!SteamManager.Initialized) return null;
		if (_steamController == null)
		{
			_steamController = UnityEngine.Object.FindObjectOfType<SteamController>();
		}
		return _steamController;
	}

	/// <summary>
	/// The Steam id cut to an int (the save sub-folder's name); 0 when Steam is not running.
	/// </summary>
	public int GetSteamIdInt()
	{
		SteamController steam = _GetSteamController();
		return steam != null ? steam.GetSteamIdInt() : 0;
	}

	/// <summary>
	/// Unlocks the achievement by its API name; nothing happens when Steam is not running.
	/// </summary>
	public void SetSteamAchievement(string apiName)
	{
		SteamController steam = _GetSteamController();
		if (steam != null) steam.SetAchievement(apiName);
	}

	public void SetSteamAchievement(Constants.UnlockId id)
	{
		SteamController steam = _GetSteamController();
		if (steam != null) steam.SetAchievement(id);
	}

	/// <summary>
	/// The save file's encoding: every character XORed with the account's key
	/// (SteamController.GetXORKey), so the same call encodes and decodes. The key is 0, and the text
	/// stays as it is, when Steam is not running.
	/// </summary>
	public string SimpleEncryptDecrypt(string data)
	{
		SteamController steam = _GetSteamController();
		int key = steam != null ? steam.GetXORKey() : 0;

		char[] chars = data.ToCharArray();
		for (int i = 0; i < chars.Length; i++)
		{
			chars[i] = (char)(chars[i] ^ key);
		}
		return new string(chars);
	}
	#endregion //Steam/crypto
}
