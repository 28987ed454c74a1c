/*
 * Parsed definition of a placeable fixture, built from one row of text fields: size, allowed
 * locations, hidden flag, decay, allowed grid rows, effects, upgrades, per-direction reach and
 * world. The constructor parses each field once through HelperGlobals and sorts effects into
 * auras. GetEffects, GetUpgrades, GetAuras and GetEffectReach return the stored collections
 * themselves, so callers share them.
 */
using System.Collections.Generic;
using UnityEngine;

public class FixtureData : BaseItemData
{
	public bool hidden;
	public int cols;
	public int rows;
	public Constants.ItemLocation locations;

	string _world;

	protected Constants.FixtureType _category;
	protected List<int> _allowedRows;
	protected List<string> _effects;
	protected List<string> _upgrades;
	public float decay;

	protected List<string> _auras;
	protected Dictionary<string, int> _effectReach;

	public FixtureData(string category, string sprite, string name, string desc, int cols, int rows, int cost, string locations, string hidden, string unlock, string grid_rows, float decay, string effects, string upgrades, string reach, string world)
	: base(category, sprite, name, desc, cost, unlock)
	{
		this.cols = cols;
		this.rows = rows;
		// Only the text "true", in any letter case, sets hidden; anything else leaves it false.
		if (hidden.ToLower() == "true")
		{
			this.hidden = true;
		}
		this.locations = _ParseItemLocations(locations);

		this.decay = decay;

		_category = Constants.GetFixtureTypeEnum(this.category);
		_allowedRows = HelperGlobals.Instance.ParseIntList(grid_rows);
		_effects = HelperGlobals.Instance.ParseList(effects);
		_upgrades = HelperGlobals.Instance.ParseList(upgrades);

		_auras = new List<string>();
		foreach (string s in _effects)
		{
			SkillData skill = DataGlobals.Instance.GetSkillData(s);
			// An effect counts as an aura when its skill's category contains "_aura" or, failing
			// that, when the effect id itself contains it.
			if (skill != null && skill.category.Contains("_aura"))
			{
				_auras.Add(s);
			}
			else if (s.Contains("_aura"))
			{
				_auras.Add(s);
			}
		}

		_effectReach = new Dictionary<string, int>();
		_effectReach = HelperGlobals.Instance.ParseStringIntTable(reach);

		_world = world;
	}

	public string GetAllowedWorld()
	{
		return _world;
	}

	public bool HasAura()
	{
		if (_auras.Count > 0)
		{
			return true;
		}

		return false;
	}

	public List<string> GetAuras()
	{
		return _auras;
	}

	public string GetFirstAura()
	{
		if (!HasAura())
		{
			return null;
		}

		return _auras[0];
	}

	public Dictionary<string, int> GetEffectReach()
	{
		return _effectReach;
	}

	public bool HasEffectReach()
	{
		if (_effectReach.Count > 0)
		{
			return true;
		}

		return false;
	}

	public int GetReachFromDirection(Constants.Direction dir)
	{
		// Looks up the lowercase direction key; a missing key or any other direction falls back to
		// a reach of 1.
		switch (dir)
		{
			case Constants.Direction.Left:
				if (_effectReach.ContainsKey("left"))
				{
					return _effectReach["left"];
				}
				break;

			case Constants.Direction.Right:
				if (_effectReach.ContainsKey("right"))
				{
					return _effectReach["right"];
				}
				break;

			case Constants.Direction.Up:
				if (_effectReach.ContainsKey("up"))
				{
					return _effectReach["up"];
				}
				break;

			case Constants.Direction.Down:
				if (_effectReach.ContainsKey("down"))
				{
					return _effectReach["down"];
				}
				break;
		}

		// backup
		return 1;
	}

	/// <summary>
	/// Splits on ';' and ORs each parsed enum name into one flag value; an unknown or empty name
	/// makes Enum.Parse throw.
	/// </summary>
	protected Constants.ItemLocation _ParseItemLocations(string locations)
	{
		string[] split = locations.Split(';');
		Constants.ItemLocation itemLocation = Constants.ItemLocation.None;

		for (int i = 0; i < split.Length; i++)
		{
			itemLocation |= (Constants.ItemLocation)System.Enum.Parse(typeof(Constants.ItemLocation), split[i]);
		}

		return itemLocation;
	}

	public List<string> GetEffects()
	{
		return _effects;
	}

	public List<string> GetUpgrades()
	{
		return _upgrades;
	}

	public List<string> GetEffectsAndUpgrades()
	{
		// Produces effects followed by upgrades, appending the upgrades to the list CopyList
		// returns.
		List<string> effects = HelperGlobals.Instance.CopyList<string>(GetEffects(), 1);
		effects.AddRange(_upgrades);
		return effects;
	}

	public Constants.FixtureType GetCategory()
	{
		return _category;
	}

	public bool IsGridRowAllowed(int n)
	{
		// An empty allowed-row list means every row is allowed.
		if (_allowedRows.Count <= 0)
		{
			return true;
		}

		return _allowedRows.Contains(n);
	}
}
