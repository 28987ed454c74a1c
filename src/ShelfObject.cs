/*
 * A Unity component for one placed shop fixture. It holds one item slot per shelf position, an
 * upgrade level, and a durability value that decays while the game runs and is restored by
 * polishing. It also works out price boosts from its own effects, its applied upgrades and the
 * auras of nearby fixtures. Awake caches the child sprites, and Initialize must then be given a
 * fixture id, which loads _cachedData, creates the slots and sizes the overlay sprites. Update
 * tracks the mouse cell and drives decay, while the NGUI-style input handlers route presses, drags
 * and hovers by GUI mode into polishing, menus, dragging or tooltips.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShelfObject : MonoBehaviour
{
	public GameObject ItemGraphic;
	/// <summary>
	/// Level 1 means no upgrades are applied; at level L the first L-1 entries of the fixture's
	/// upgrade list count as active, which is how HasThisBoost, GetPriceBoost, GetFlatPriceBoost
	/// and the tooltip read them.
	/// </summary>
	private int _level = 1;
	private bool _isMovable = true;

	/// <summary>
	/// Ranges from 0 to 100, where 100 is clean; the dirt sprite's alpha is (100 - durability) /
	/// 100, so durability 75 gives alpha 0.25.
	/// </summary>
	private float _durability = 100f;

	private tk2dSlicedSprite _border;
	private tk2dTiledSprite _dirt;
	private tk2dSlicedSprite _aura;
	private tk2dSprite _maxSprite;
    private string _id;
    private FixtureData _cachedData;
    private bool _isDragging;
    private tk2dSprite _tableGraphic;
    private Transform _itemTransform;
    private GameObject _collidedObject;
    /// <summary>
    /// Grid cell of the fixture's lowest-x, lowest-y corner; GetAuras grows the footprint from here
    /// by cols and rows plus the fixture's reach.
    /// </summary>
    private PointInt _gridPoint;

    private VoidCallback _releaseCallback;
    private GenericCallback<ShelfObject> _initCallback;
    
    /// <summary>
    /// Keyed by slot cell in fixture-local units: x is the column from 0 to cols-1, and y is 0 for
    /// the lower row and 1 for the upper row.
    /// </summary>
    private Dictionary<PointInt, ShelfItemObject> _sellableItems;
    public List<BoostStruct> _shelfBoosts;

	/// <summary>
	/// Copied from the fixture data's decay in Initialize; Update only starts decay when this is
	/// above zero.
	/// </summary>
	private float _decayValue;
	private bool _isInStorage;
	private float _costPercentBoost;
	/// <summary>
	/// Mouse cell in the same local units as the _sellableItems keys, so OnPress and OnHover can
	/// look up the slot under the cursor directly.
	/// </summary>
	private PointInt _currentClickPos;
	void Awake()
	{
		_border = transform.Find("Border").GetComponent<tk2dSlicedSprite>();
		_dirt = transform.Find("Dirt").GetComponent<tk2dTiledSprite>();
		_aura = transform.Find("Aura").GetComponent<tk2dSlicedSprite>();
		_maxSprite = transform.Find("Max").GetComponent<tk2dSprite>();
        _tableGraphic = GetComponent<tk2dSprite>();
        _itemTransform = transform.Find("Items");
		_sellableItems = new Dictionary<PointInt, ShelfItemObject>();
		_shelfBoosts = new List<BoostStruct>();
	}

    void Update()
    {
		// Runs before the pause check so slot lookups under the cursor stay current while the game
		// is paused.
		_UpdateClickPosition();
        if (GuiGlobals.Instance.IsPaused())
        {
            return;
        }

		if (_isInStorage)
		{
			return;
		}

        // Fixtures whose data has zero or negative decay never reach _DecayFixture.
        if (_decayValue > 0)
        {
            _DecayFixture();
        } 
    }

	private void _UpdateClickPosition()
	{
		if (transform != null &&
			Input.mousePresent &&
			Camera.main != null)
		{
			// The camera distance of 200 is used to turn the mouse position into a world point,
			// which is then made local to this fixture.
			Vector3 position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 200));
			// Dividing by 20 turns local pixels into cells, matching the 20-pixel pixelOffset used
			// to place slots and size the border.
			Vector3 worldPosition = transform.InverseTransformPoint(position) / 20.0f;
			// Example: a local point of (47, 12) becomes (2.35, 0.6) and floors to cell (2, 0);
			// points left of or below the fixture floor to -1 and match no slot.
			PointInt clickPoint = new PointInt(Mathf.FloorToInt(worldPosition.x), Mathf.FloorToInt(worldPosition.y));
			_currentClickPos = clickPoint; 
		}
	}

	public string GetNonUniqueId()
	{
		return _id;
	}

    /// <summary>
    /// True while _level is at most the upgrade count, so with 3 upgrades levels 1 to 3 can still
    /// rise and level 4 is the maximum.
    /// </summary>
    public bool CanStillLevelUp()
    {
        if (_level > DataGlobals.Instance.GetFixtureUpgradeCount(_id))
        {
            return false;
        }
        return true;
    }

	public void IncreaseLevel(int n=1)
	{
		if (_cachedData == null)
		{
			HelperGlobals.Instance.SendMessage(string.Format("Cached fixture data for id {0} is null", _id), Constants.DebugType.Warning);
			return;
		}

        if (CanStillLevelUp())
        {
			// The upgrade at index _level-1 is applied before the increment, so going from level 1
			// to 2 applies upgrade 0.
			GuiGlobals.Instance.ApplySkillOrBoost(_cachedData.GetUpgrades()[_level - 1]);
			_level += n;
            _UpdateMaxSprite();
        }
	}

	public bool HasThisBoost(string id)
	{
		if (_cachedData == null)
		{
			HelperGlobals.Instance.SendMessage(string.Format("Cached fixture data for id {0} is null", _id), Constants.DebugType.Warning);
			return false;
		}
		// Only the upgrades unlocked so far are searched, from index 0 to level-2.
		for (int i = 1; i < GetLevel(); i++)
		{
			if (_cachedData.GetUpgrades()[i-1] == id)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Stores the value as given, without applying upgrades or refreshing the max sprite;
	/// UpdateMaxSprite can be called for the latter.
	/// </summary>
	public void SetLevel(int n)
	{
		_level = n;
	}

	public void UpdateMaxSprite()
	{
		_UpdateMaxSprite();
	}

	public int GetLevel()
	{
		// A negative stored level reads as 1; zero is returned unchanged.
		if (_level < 0)
		{
			return 1;
		}
		return _level;
	}

	public bool IsMovable()
	{
		return _isMovable;
	}

	/// <summary>
	/// Collects otherShelf's auras once per call chain: refShelfIds prevents a fixture that covers
	/// several grid cells from being counted again. It adds the base auras, plus any applied
	/// upgrade whose skill category contains "_aura". The upgrade loop stops at the list's length.
	/// Returns true only when the shelf was newly added.
	/// </summary>
	private bool _DoShelfCheck(ShelfObject otherShelf, List<ShelfObject> refShelfIds, List<string> refAuras)
	{
		if (otherShelf != null && !refShelfIds.Contains(otherShelf))
		{
			FixtureData otherShelfData = DataGlobals.Instance.GetFixtureById(otherShelf.GetNonUniqueId());
			refShelfIds.Add(otherShelf);
			refAuras.AddRange(otherShelfData.GetAuras());
			for (int i = 0; i < otherShelf.GetLevel()-1; i++)
			{
				if (i < otherShelfData.GetUpgrades().Count)
				{
					SkillData skillData = DataGlobals.Instance.GetSkillData(otherShelfData.GetUpgrades()[i]);
					if (skillData.category.Contains("_aura"))
					{
						refAuras.Add(otherShelfData.GetUpgrades()[i]);
					}
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// For every fixture on the grid, builds its reach rectangle: its footprint extended by its
	/// reach on each side, minus the four corner cells. If this fixture occupies any cell in that
	/// rectangle, the other fixture's auras are added. Example: a 2x1 fixture at (5,5) with reach 1
	/// on each side covers x 4 to 7 and y 4 to 6, skipping (4,4), (7,4), (4,6) and (7,6). When the
	/// grid maps this fixture's own cells to it, its own auras are included too.
	/// </summary>
	public List<string> GetAuras()
	{
		List<string> auraList = new List<string>();
		List<ShelfObject> shelfList = new List<ShelfObject>();
		// Both loops take their bound from ReturnShopWidthGridSize.
		for (int i=0; i < GuiGlobals.Instance.ReturnShopWidthGridSize(); i++)
		{
			for (int j=0; j < GuiGlobals.Instance.ReturnShopWidthGridSize(); j++)
			{
				ShelfObject thatShelf = GuiGlobals.Instance.GetGridObjectShelf(i,j);
				if (thatShelf != null)
				{
					PointInt p2 = new PointInt(thatShelf.GetLocationX(), thatShelf.GetLocationY());
					FixtureData otherShelfData = DataGlobals.Instance.GetFixtureById(thatShelf.GetNonUniqueId());
					int cols = otherShelfData.cols;
					int rows = otherShelfData.rows;
					int begX = p2.x - otherShelfData.GetReachFromDirection(Constants.Direction.Left);
					int endX = p2.x + cols + otherShelfData.GetReachFromDirection(Constants.Direction.Right);
					int endY = p2.y + rows + otherShelfData.GetReachFromDirection(Constants.Direction.Up);
					int begY = p2.y - otherShelfData.GetReachFromDirection(Constants.Direction.Down);
					for (int x = begX; x < endX; x++)
					{
						for (int y = begY; y < endY; y++)
						{
							// Cells with a negative coordinate are skipped; there is no upper
							// bound check here.
							if (x < 0 || y < 0)
							{
								continue;
							}

							if (x == begX && y == begY)
							{
								continue;
							}

							if (x == endX-1 && y == begY)
							{
								continue;
							}

							if (x == begX && y == endY-1)
							{
								continue;
							}

							if (x == endX-1 && y == endY-1)
							{
								continue;
							}

							ShelfObject checkShelf = GuiGlobals.Instance.GetGridObjectShelf(x, y);
							if (checkShelf != null && checkShelf == this)
							{
								_DoShelfCheck(thatShelf, shelfList, auraList);
							}
						}
					}
				}
			}
		}
		return auraList;
	}

	public void Initialize(string id, GenericCallback<ShelfObject> init, VoidCallback release, PointInt point, float durability, bool isMovable)
	{
		_id = id;
        // _cachedData must be set first, because _PopulateEmptyItems and _UpdateMaxSprite both
        // read it.
        _cachedData = DataGlobals.Instance.GetFixtureById(_id);
        _tableGraphic.spriteId = _tableGraphic.GetSpriteIdByName(_cachedData.sprite);
        _tableGraphic.MakePixelPerfect();
        _tableGraphic.scale = Vector3.one;
		
        _initCallback = init;
        _releaseCallback = release;

		_PopulateEmptyItems(_cachedData.locations);
        _gridPoint.x = point.x;
        _gridPoint.y = point.y;
		_isMovable = isMovable;

		_decayValue = _cachedData.decay;
		_durability = durability;
		// Decorations and non-decaying fixtures always start fully clean, whatever durability was
		// passed in.
		if (_cachedData.GetCategory() == Constants.FixtureType.Decoration || _decayValue <= 0)
		{
			_durability = 100;
		}
        int pixelOffset = 20;

        // Border and dirt cover the footprint in 20-pixel cells; the aura is one cell larger on
        // every side, so a 3x1 fixture gets a 60x20 border and a 100x60 aura.
        _border.dimensions = new Vector2(_cachedData.cols * pixelOffset, _cachedData.rows * pixelOffset);
        _dirt.dimensions = _border.dimensions;
        _aura.dimensions = new Vector2((_cachedData.cols + 2) * 20, (_cachedData.rows + 2) * 20);

        _UpdateDirtColor();
		_UpdateMaxSprite();
	}

    /// <summary>
    /// Places a new item graphic under Items at (x*20, y*20 - y); for example, slot (2,1) lands at
    /// (40, 19). Its collider is only enabled for movable fixtures whose category is Shelf.
    /// </summary>
    private ShelfItemObject _CreateNewShelfItem(PointInt point)
    {
        GameObject newItem = NGUITools.AddChild(_itemTransform.gameObject, ItemGraphic);

        int pixelOffset = 20;
        newItem.transform.localPosition = new Vector3(point.x * pixelOffset, (point.y * pixelOffset) - point.y, 0);

		ShelfItemObject itemObject = newItem.GetComponent<ShelfItemObject>();
		itemObject.Initialize(this);
		if (_id != null)
	    {
		    FixtureData data = DataGlobals.Instance.GetFixtureById(_id);
		    if (IsMovable() && data.GetCategory() == Constants.FixtureType.Shelf)
		    {
				itemObject.EnableCollider(true);
		    }
	    }
		return itemObject;
    }

    private void _PopulateEmptyItems(Constants.ItemLocation locations)
    {
		if (_cachedData == null)
		{
			HelperGlobals.Instance.SendMessage(string.Format("Cached fixture data for id {0} is null", _id), Constants.DebugType.Warning);
			return;
		}
        // Masking and comparing against the whole flag means every bit of AllUpper must be set in
        // locations for the upper row to be created.
        Constants.ItemLocation checkA = locations & Constants.ItemLocation.AllUpper;
		PointInt point;
        if (checkA == Constants.ItemLocation.AllUpper)
        {
            // One slot per column: upper slots use y = 1 and lower slots use y = 0; if neither
            // flag is fully set, the fixture gets no slots.
            for (int i = 0; i < _cachedData.cols; i++)
            {
				point = new PointInt(i, 1);
				_sellableItems.Add(point, _CreateNewShelfItem(point));
            }
        }

        checkA = locations & Constants.ItemLocation.AllLower;
        if (checkA == Constants.ItemLocation.AllLower)
        {
            for (int i = 0; i < _cachedData.cols; i++)
            {
				point = new PointInt(i, 0);
				_sellableItems.Add(point, _CreateNewShelfItem(point));
            }
        }
    }

	public bool HasThisTemporaryBoost(string s)
	{
		foreach (BoostStruct boost in _shelfBoosts)
		{
			if (boost.id == s)
			{
				return true;
			}
		}
		return false;
	}

	private void _AddTemporaryShelfBoost(string boostId, int boostLevel)
	{
		// Builds the boost for the given level and appends it; a boost id that is already present
		// is added again.
		BoostStruct data = DataGlobals.Instance.CreateBoostUpgradeFromLevel(boostId, boostLevel);
		_shelfBoosts.Add(data);
	}

    public void SetGridPoint(PointInt point)
    {
        _gridPoint.x = point.x;
        _gridPoint.y = point.y;
    }

    public int GetLocationX()
    {
        return _gridPoint.x;
    }

    public int GetLocationY()
    {
        return _gridPoint.y;
    }

    /// <summary>
    /// Returns false when no slot matches point. Otherwise it sets the slot's percent first and
    /// returns whatever ChangeItem reports.
    /// </summary>
    public bool AddOrReplaceItem(string id, PointInt point, float percent=1f)
    {
		foreach (KeyValuePair<PointInt, ShelfItemObject> kvp in _sellableItems)
		{
			ShelfItemObject shelfItem = kvp.Value;
			if (kvp.Key == point)
			{
				shelfItem.UpdatePercent(percent);
				return shelfItem.ChangeItem(id);
			}
		}
        return false;
    }

	/// <summary>
	/// Restores saved state: percent and shine are set directly on the slot before AddFromLoad
	/// places the item.
	/// </summary>
	public bool AddFromLoad(string id, PointInt point, float percent, float shine)
	{
		foreach (KeyValuePair<PointInt, ShelfItemObject> kvp in _sellableItems)
		{
			ShelfItemObject shelfItem = kvp.Value;
			if (kvp.Key == point)
			{
				shelfItem.SetPercent(percent);
				shelfItem.SetShine(shine);
				return shelfItem.AddFromLoad(id);
			}
		}
		return false;
	}

	/// <summary>
	/// The max marker is hidden while the fixture can still level up and shown once it cannot,
	/// except for "accent" fixtures, where it keeps its earlier state.
	/// </summary>
	private void _UpdateMaxSprite()
	{
		if (CanStillLevelUp()) 
		{
			_maxSprite.gameObject.SetActive(false);
		} 
		else if (_cachedData.category != "accent")
		{
			_maxSprite.gameObject.SetActive(true);
		}
	}

    /// <summary>
    /// Returns true whenever the slot exists, whether or not it held an item.
    /// </summary>
    public bool RemoveItem(PointInt point)
    {
		foreach (KeyValuePair<PointInt, ShelfItemObject> kvp in _sellableItems)
		{
			ShelfItemObject shelfItem = kvp.Value;
			if (kvp.Key == point)
			{
				shelfItem.RemoveItem();
				return true;
			}
		}
        return false;
    }

    public bool HasItem(PointInt point)
    {
        if (!_sellableItems.ContainsKey(point))
        {
            return false;
        }
		ShelfItemObject shelfItem = _sellableItems[point];
		return shelfItem.HasItem();
    }

    public string GetItemId(PointInt point)
    {
        if (!_sellableItems.ContainsKey(point))
        {
            return null;
        }
        ShelfItemObject shelfItem = _sellableItems[point];
        return shelfItem.GetItemId();
    }


    public ShelfItemObject GetShelfItemObject(PointInt point)
    {
        if (!_sellableItems.ContainsKey(point))
        {
            return null;
        }
        return _sellableItems[point];
    }
    

    public Dictionary<PointInt, ShelfItemObject> GetSellables()
    {
        return _sellableItems;
    }

	/// <summary>
	/// Counts occupied slots only; a fixture with no slots or only empty ones gives 0.
	/// </summary>
	public int GetNumberItems()
	{
		int count = 0;
		foreach (KeyValuePair<PointInt, ShelfItemObject> kvp in _sellableItems)
		{
			ShelfItemObject shelfItem = kvp.Value;
			if (shelfItem.HasItem())
			{
				count++;
			}
		}
		return count;
	}

    /// <summary>
    /// A red border marks a placement that is not allowed and green one that is. While the border
    /// shows, the fixture sits at z -0.1, and it returns to 0 when the border is hidden. Whenever
    /// the fixture data has an aura, the aura sprite is hidden, whatever b is.
    /// </summary>
    public void ShowBorder(bool b=true, bool isOk = true)
    {
        if (!isOk)
        {
            _border.color = Color.red;
        }
        else
        {
            _border.color = Color.green;
        }
        _border.gameObject.SetActive(b);
        if (b)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -0.1f);
        }
        else
        {
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
        }

        if (_cachedData != null)
        {
            if (_cachedData.HasAura())
            {                
                _aura.gameObject.SetActive(false);
            }
        }
    }

    public bool IsGridRowAllowed(int n)
    {
		// Returns false before Initialize has loaded fixture data.
		if (_cachedData == null)
		{
			return false;
		}
        return _cachedData.IsGridRowAllowed(n);
    }

    /// <summary>
    /// Clamps to 0 to 100, so 120 is stored as 100 and -5 as 0.
    /// </summary>
    private void SetDurability(float @set)
    {
        if (@set > 100f)
        {
            @set = 100f;
        }
        else if (@set < 0f)
        {
            @set = 0f;
        }
        _durability = @set;
    }    

    private void _UpdateDirtColor()
    {
        _dirt.color = new Color(_dirt.color.r, _dirt.color.g, _dirt.color.b, (100f - _durability) / 100);
    }

    private void _DecayFixture()
    {
		if (_cachedData == null)
		{
			HelperGlobals.Instance.SendMessage(string.Format("Cached fixture data for id {0} is null", _id), Constants.DebugType.Warning);
			return;
		}
        if (_cachedData.GetCategory() == Constants.FixtureType.Decoration)
        {
            return;
        }
        // The 0.01 passed here only clears DecayDurability's positive-argument check; the actual
        // amount is worked out there.
        DecayDurability(0.01f);
    }

	/// <summary>
	/// Starts from the fixture's decay. Each effect in the shelf_decay_rate category adds min(1,
	/// (100 - decay_decrease) / 100), so a decay_decrease of 30 adds 0.7. The result is clamped to
	/// 0 to 1: decay 0.5 plus that effect gives 1.2, which becomes 1.
	/// </summary>
	protected float _GetPercentDecayDecrease()
	{
		if (_cachedData == null)
		{
			HelperGlobals.Instance.SendMessage(string.Format("Cached fixture data for id {0} is null", _id), Constants.DebugType.Warning);
			return 0f;
		}
		float decrease = _cachedData.decay;
		for (int i = 0; i < _cachedData.GetEffects().Count; i++)
		{
			string skillId = _cachedData.GetEffects()[i];
			SkillData data = DataGlobals.Instance.GetSkillData(skillId);

			if (data.category == "shelf_decay_rate")
			{
				float percent = data.GetValue("decay_decrease");
				percent = (100f - percent) * 0.01f;
				decrease += Mathf.Min(1f, percent);
			}
		}

		// The first applied upgrade in the shelf_decay_rate category returns its own factor at
		// once, replacing everything summed above and skipping the clamp to 0.
		for (int i = 1; i < GetLevel(); i++)
		{
			string skillId = _cachedData.GetUpgrades()[i-1];
			SkillData skillData = DataGlobals.Instance.GetSkillData(skillId);

			if (skillData.category == "shelf_decay_rate")
			{
				float percent = skillData.GetValue("decay_decrease");
				percent = (100f - percent) * 0.01f;
				return Mathf.Min(1f, percent);
			}
		}
		return Mathf.Clamp(decrease, 0f, 1f);
	}

    protected void DecayDurability(float decrease=0.01f)
    {
        // No decay happens at all while the player's polish decay bonus is zero.
        if (PlayerGlobals.Instance.GetPolishDecayBonus() == 0)
        {
            return;
        }

        if (decrease <= 0)
        {
            return;
        }

		// The argument only gates entry; the amount is recomputed from the fixture's decay factor
		// and scaled by the player's decay reduction and 0.1. Example: a factor of 0.5 and a
		// player reduction of 0.2 give 0.5 * 0.8 * 0.1 = 0.04 per call, and Update calls this once
		// per frame.
		decrease = _GetPercentDecayDecrease();
		float percentDecrease = 1f - PlayerGlobals.Instance.GetPercentDecayDecrease();
		decrease *= percentDecrease * 0.1f;

		if (decrease <= 0)
        {
            return;
        }

        // Durability stops at 0 instead of going negative.
        if (_durability - decrease <= 0)
        {
            _durability = 0;
        }
        else
        {
            _durability -= decrease;
        }
        _UpdateDirtColor();
        
        // The polish rag unlocks once, the first time decay takes durability to 60 or below while
        // the daytime percent is at most 0.95.
        if (!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Polish_Rag) && _durability <= 60 && GuiGlobals.Instance.GetDaytimePercent() <= 0.95f)
        {
            PlayerGlobals.Instance.Unlock(Constants.UnlockId.Unlock_Polish_Rag);
        }
    }

	/// <summary>
	/// Polishes the fixture by adding the player's polish rate, capped at 100. At full durability
	/// it returns before the dust particle and sound, so cleaning a clean fixture does nothing.
	/// </summary>
	public void UpdateDurability()
	{
		float polishRate = PlayerGlobals.Instance.GetPolishRate();
		if (_durability >= 100f)
		{
			return;
		}
		// The dust effect is placed at the border's centre, half its width and height from the
		// fixture's origin.
		GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.DustOff, transform, new Vector3(_border.dimensions.x/2, _border.dimensions.y/2, 0));
		GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.SPLASH);
		if (_durability + polishRate >= 100f)
		{
			_durability = 100f;
		}
		else
		{
			_durability += polishRate;
		}
		_UpdateDirtColor();
	}

    /// <summary>
    /// Sets the value only; the dirt sprite keeps its alpha until _UpdateDirtColor next runs.
    /// </summary>
    protected void ResetDurability()
    {
        _durability = 100;
    }

    public float GetDurability()
    {
        return _durability;
    }

	public float GetDirtiness()
	{
		return Mathf.Clamp(100f - _durability, 0f, 100f);
	}

	/// <summary>
	/// Returns a fractional price boost for equipment eId, where 0.15 means +15%, and also leaves
	/// it in _costPercentBoost. Skill variables are percents scaled by 0.01. The sources, in order,
	/// are: the fixture's effects plus applied upgrades in the sellable_price_boost category, then
	/// auras in sellable_price_boost_aura, then any special-event bonus. Time-of-day keys use
	/// morning below 0.35, afternoon from 0.35 to 0.65 inclusive, and evening above 0.65.
	/// </summary>
	public float GetPriceBoost(string eId)
	{
		if (_cachedData == null)
		{
			HelperGlobals.Instance.SendMessage(string.Format("Cached fixture data for id {0} is null", _id), Constants.DebugType.Warning);
			return 0f;
		}
		EquipmentData equipmentData = DataGlobals.Instance.GetEquipmentById(eId);
		_costPercentBoost = 0;

        // The list holds the fixture's effects followed by the first level-1 upgrades, so a level
        // 3 fixture adds upgrades 0 and 1.
        List<string> bothList = HelperGlobals.Instance.CopyList<string>(_cachedData.GetEffects(), 1);
		for (int i = 0; i < GetLevel()-1; i++)
		{
			bothList.Add(_cachedData.GetUpgrades()[i]);
		}

		for (int i = 0; i < bothList.Count; i++)
		{
			string skillId = bothList[i];
			SkillData data = DataGlobals.Instance.GetSkillData(skillId);
			if (data.category == "sellable_price_boost")
			{
				foreach (KeyValuePair<string, int> kvp in data.GetVariablePairs())
				{
					switch (kvp.Key)
					{
						case "percent_single":
						{
							_costPercentBoost += (float)kvp.Value * 0.01f;
							break;
						}
						case "percent_single_armor":
						{
							if (equipmentData.GetCategoryEnum() == Constants.SellablesCategory.Armor)
							{
								_costPercentBoost += (float)kvp.Value * 0.01f;
							}
							break;
						}
						case "percent_single_weapon":
						{
							if (equipmentData.GetCategoryEnum() == Constants.SellablesCategory.Weapon)
							{
								_costPercentBoost += (float)kvp.Value * 0.01f;
							}
							break;
						}
						case "percent_single_other":
						{
							if (equipmentData.GetCategoryEnum() == Constants.SellablesCategory.Other)
							{
								_costPercentBoost += (float)kvp.Value * 0.01f;
							}
							break;
						}
                        case "percent_aura_evening":
                        {
                            if (GuiGlobals.Instance.GetDaytimePercent() > 0.65f)
                            {
                                _costPercentBoost += (float)kvp.Value * 0.01f;
                            }
                            break;
                        }
                        case "percent_aura_morning":
                        {
                            if (GuiGlobals.Instance.GetDaytimePercent() < 0.35f)
                            {
                                _costPercentBoost += (float)kvp.Value * 0.01f;
                            }
                            break;
                        }
                        case "percent_aura_afternoon":
                        {
                            if (GuiGlobals.Instance.GetDaytimePercent() <= 0.65f && GuiGlobals.Instance.GetDaytimePercent() >= 0.35f)
                            {
                                _costPercentBoost += (float)kvp.Value * 0.01f;
                            }
                            break;
                        }
						default:
						{
							// Keys not listed above are split on "_single_"; for example,
							// "percent_single_X" with value 15 adds 0.15 when the item's
							// secondary_category is X. Keys without exactly one separator add
							// nothing.
							string[] splits = kvp.Key.Split(new string[]{"_single_"}, System.StringSplitOptions.None);
							if (splits.Length == 2)
							{
								string checkCategory = splits[1];
								if (equipmentData.secondary_category == checkCategory)
								{
									_costPercentBoost += (float)kvp.Value * 0.01f;
								}
							}
							break;
						}
					}
				}
			}
		}
        
		// Each GetAuras call rebuilds the aura list from a full grid scan, and this loop calls it
		// in both its condition and its body.
		for (int i = 0; i < GetAuras().Count; i++)
		{
			string skillId = GetAuras()[i];
			SkillData data = DataGlobals.Instance.GetSkillData(skillId);
			if (data.category == "sellable_price_boost_aura")
			{
				foreach (KeyValuePair<string, int> kvp in data.GetVariablePairs())
				{
					switch (kvp.Key)
					{
						case "percent_aura":
						{
							_costPercentBoost += (float)kvp.Value * 0.01f;
							break;
						}
						case "percent_aura_armor":
						{
							if (equipmentData.GetCategoryEnum() == Constants.SellablesCategory.Armor)
							{
								_costPercentBoost += (float)kvp.Value * 0.01f;
							}
							break;
						}
						case "percent_aura_weapon":
						{
							if (equipmentData.GetCategoryEnum() == Constants.SellablesCategory.Weapon)
							{
								_costPercentBoost += (float)kvp.Value * 0.01f;
							}
							break;
						}
						case "percent_aura_other":
						{
							if (equipmentData.GetCategoryEnum() == Constants.SellablesCategory.Other)
							{
								_costPercentBoost += (float)kvp.Value * 0.01f;
							}
							break;
						}
                        case "percent_aura_evening":
                        {
                            if (GuiGlobals.Instance.GetDaytimePercent() > 0.65f)
                            {
                                _costPercentBoost += (float)kvp.Value * 0.01f;
                            }
                            break;
                        }
                        case "percent_aura_morning":
                        {
                            if (GuiGlobals.Instance.GetDaytimePercent() < 0.35f)
                            {
                                _costPercentBoost += (float)kvp.Value * 0.01f;
                            }
                            break;
                        }
                        case "percent_aura_afternoon":
                        {
                            if (GuiGlobals.Instance.GetDaytimePercent() <= 0.65f && GuiGlobals.Instance.GetDaytimePercent() >= 0.35f)
                            {
                                _costPercentBoost += (float)kvp.Value * 0.01f;
                            }
                            break;
                        }						
						default:
						{
							// Same category rule as the non-aura default, but the split is on
							// "_aura_", so "percent_aura_X" matches secondary_category X.
							string[] splits = kvp.Key.Split(new string[]{"_aura_"}, System.StringSplitOptions.None);
							if (splits.Length == 2)
							{
								string checkCategory = splits[1];
								if (equipmentData.secondary_category == checkCategory)
								{
									_costPercentBoost += (float)kvp.Value * 0.01f;
								}
							}
							break;
						}
					}
				}
			}
		}

		// Special-event prices are also percents and are keyed by the item's secondary category.
		_costPercentBoost += PlayerGlobals.Instance.CheckSpecialEventPrices(equipmentData.secondary_category) * 0.01f;
		// Negative totals become 0, and totals are capped at 10, that is +1000%.
		_costPercentBoost = Mathf.Clamp(_costPercentBoost, 0, 10f);
		return _costPercentBoost;
	}

	/// <summary>
	/// Sums the integer "flat_cost" values from flat_sell_boost skills among the effects and
	/// applied upgrades, and from flat_sell_boost_aura skills among the auras. Other keys are
	/// ignored and the total is not clamped; two skills of 5 each give 10.
	/// </summary>
	public int GetFlatPriceBoost()
	{
		if (_cachedData == null)
		{
			HelperGlobals.Instance.SendMessage(string.Format("Cached fixture data for id {0} is null", _id), Constants.DebugType.Warning);
			return 0;
		}
        int curCost = 0;
        List<string> bothList = HelperGlobals.Instance.CopyList<string>(_cachedData.GetEffects(), 1);
		for (int i = 0; i < GetLevel()-1; i++)
		{
			bothList.Add(_cachedData.GetUpgrades()[i]);
		}

        for (int i = 0; i < bothList.Count; i++)
		{
			string skillId = bothList[i];
			SkillData data = DataGlobals.Instance.GetSkillData(skillId);
			if (data.category == "flat_sell_boost")
			{
				foreach (KeyValuePair<string, int> kvp in data.GetVariablePairs())
				{
					switch (kvp.Key)
					{
						case "flat_cost":
						{
							curCost += kvp.Value;
							break;
						}
					}
				}
			}
		}

		for (int i = 0; i < GetAuras().Count; i++)
		{
			string skillId = GetAuras()[i];
			SkillData data = DataGlobals.Instance.GetSkillData(skillId);
			if (data.category == "flat_sell_boost_aura")
			{
				foreach (KeyValuePair<string, int> kvp in data.GetVariablePairs())
				{
					switch(kvp.Key)
					{
						case "flat_cost":
						{
							curCost += kvp.Value;
							break;
						}
					}
				}
			}
		}

		return curCost;
	}

	public List<BoostStruct> GetShelfBoosts()
	{
		return _shelfBoosts;
	}

	public bool IsInStorage()
	{
		return _isInStorage;
	}

	/// <summary>
	/// Stored fixtures skip decay in Update, but they keep their slots and their input handlers.
	/// </summary>
	public void PutInStorage(bool b = true)
	{
		_isInStorage = b;
	}

    /// <summary>
    /// NGUI press handler; fixtures that are not movable ignore presses entirely. On press down, in
    /// Edit mode or in Build mode for the fixture currently being built, the init callback fires
    /// while the build overlap is open. On release, a finished drag is swallowed, and then the GUI
    /// mode chooses polish, upgrade menu, furnish menu or a rag clean.
    /// </summary>
    private void OnPress(bool isPressed)
    {
		if (!_isMovable)
		{
			return;
		}

        if (isPressed)
        {
            if (GuiGlobals.Instance.GetMode() == Constants.MenuButton.Build && GuiGlobals.Instance.GetCurrentBuildFixture() != this)
            {
                return;
            }
            else if ((GuiGlobals.Instance.GetMode() == Constants.MenuButton.Build && 
                    GuiGlobals.Instance.GetCurrentBuildFixture() == this) ||
                    GuiGlobals.Instance.GetMode() == Constants.MenuButton.Edit)
            {
                if (GuiGlobals.Instance.IsBuildOverlapOpen())
                {
                    if (_initCallback != null)
                    {
                        _initCallback(this);
                    }
                }
            }
        }
        else
        {
            // OnDragEnd leaves _isDragging set, so the release that ends a drag is consumed here
            // and not treated as a click.
            if (_isDragging)
            {
                _isDragging = false;
                return;
            }
            if (GuiGlobals.Instance.IsBuildOverlapOpen())
            {
                return;
            }

            if (GuiGlobals.Instance.IsPolishMode())
            {
                ShelfItemObject shelfItem = GetShelfItemObject(_currentClickPos);
                // Polishing only applies to an occupied slot under the cursor whose shine is below
                // 0.75, and gold is charged only when it is.
                if (shelfItem != null && shelfItem.HasItem() && shelfItem.GetShine() < 0.75f)
                {
					if (PlayerGlobals.Instance.SubtractGold(PlayerGlobals.Instance.GetPolishCost()))
					{
						shelfItem.PolishItem();
						PlayerGlobals.Instance.CompleteTutorial("polish_tutorial");
					}
					else
					{
						GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(", true);	
					}
                }
            }   
			else if (GuiGlobals.Instance.GetMode() == Constants.MenuButton.Upgrade)
			{
				GuiGlobals.Instance.ShowUpgradeMenu(this);
			}
			else if (GuiGlobals.Instance.GetMode() == Constants.MenuButton.Build)
			{
				ShelfItemObject shelfItem = null;
				if (_sellableItems.ContainsKey(_currentClickPos))
				{
					shelfItem = _sellableItems[_currentClickPos];
				}
				// The furnish menu gets the cursor cell even when no slot is there, in which case
				// shelfItem is null.
				GuiGlobals.Instance.ShowFurnishMenu(this, shelfItem, _currentClickPos);
			}
			else
			{
                // Outside the listed modes, a click cleans the fixture with the rag once the rag
                // is unlocked, except during Contest mode.
                if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Polish_Rag) && 
					GuiGlobals.Instance.GetMode() != Constants.MenuButton.Contest)
                {
					UpdateDurability();
				}
			}
		}
    }

    /// <summary>
    /// Dragging starts only for movable fixtures while the build overlap is open, and only in Edit
    /// mode or for the fixture currently being built in Build mode. The init callback then fires,
    /// and the placement grid is shown.
    /// </summary>
    private void OnDragStart()
    {
		if (!_isMovable)
		{
			return;
		}

        if (!GuiGlobals.Instance.IsBuildOverlapOpen())
        {
            return;
        }
        GuiGlobals.Instance.ForceHide2DTooltip();

        if (GuiGlobals.Instance.GetMode() != Constants.MenuButton.Build || GuiGlobals.Instance.GetCurrentBuildFixture() != this)
        {
            if (GuiGlobals.Instance.GetMode() != Constants.MenuButton.Edit)
            {
                return;
            }
        }
        if (_initCallback != null)
        {
            _initCallback(this);
        }

        _isDragging = true;
        GuiGlobals.Instance.EnableGrid(true);
    }

    private void OnDrag(Vector2 delta)
    {
        if (!_isDragging)
        {
            return;
        }
		// The fixture follows the mouse, offset by 10 screen pixels on each axis; the camera
		// distance is 200 plus the fixture's current z.
		Vector3 position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x - 10f, Input.mousePosition.y - 10f, 200 + transform.position.z));

		transform.position = position;
    }

    /// <summary>
    /// Hides both grids and hands placement over to the release callback given in Initialize.
    /// </summary>
    private void OnDragEnd()
    {
        if (!_isDragging)
        {
            return;
        }

        GuiGlobals.Instance.EnableGrid(false);
        GuiGlobals.Instance.HideAllowedGrid();
      
		if (_releaseCallback != null)
        {
            _releaseCallback();
        }
    }

    /// <summary>
    /// Keeps the last collider seen; any exit clears it, whichever collider left.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        _collidedObject = other.gameObject;
    }

    private void OnTriggerStay(Collider other)
    {
        _collidedObject = other.gameObject;
    }

    private void OnTriggerExit(Collider other)
    {
        _collidedObject = null;
    }

	/// <summary>
	/// While dragging, the tooltip stays hidden. On hover, if the slot under the cursor holds an
	/// item, the tooltip shows the item's name and current price. Otherwise it shows the fixture's
	/// name and level, then its effects, applied upgrades and auras. The ^c prefixes are passed
	/// through as part of the tooltip text.
	/// </summary>
	private void OnHover(bool isOver)
	{
        if (_isDragging)
        {
            GuiGlobals.Instance.ForceHide2DTooltip();
            return;
        }
		if (isOver)
		{
			if (_cachedData != null)
			{
                ShelfItemObject shelfItem = null;
				if (_sellableItems.ContainsKey(_currentClickPos))
				{
					shelfItem = _sellableItems[_currentClickPos];
				}

				string toShow;

                if (shelfItem != null && shelfItem.GetItemId() != null)
                {
                    EquipmentData data = DataGlobals.Instance.GetEquipmentById(shelfItem.GetItemId());
                    toShow = string.Format("^cbfcf{0}\n^cffff{1} Gold", data.name, shelfItem.GetCurrentPrice(false));
                }
                else
                {
                    int i = 0;
                    SkillData skillData;
                    List<string> auras = GetAuras();

                    toShow = string.Format("^cfc3f{0} Lv.{1}", _cachedData.name, GetLevel());

                    // The "Shelf Bonuses" header is written only when the fixture has at least one
                    // effect.
                    for (i = 0; i < _cachedData.GetEffects().Count; i++)
                    {
                        if (i == 0)
                        {
                            toShow += string.Format("\n^cfdcfShelf Bonuses:");
                        }
                        if (i < _cachedData.GetEffects().Count)
                        {
                            skillData = DataGlobals.Instance.GetSkillData(_cachedData.GetEffects()[i]);
                            toShow += string.Format("\n^cffff+{0}", skillData.name);
						}
					}
					// Upgrade names are listed for the applied upgrades only, bounded by the
					// upgrade list's length.
					for (i = 0; i < GetLevel()-1; i++)
					{
						if (i < _cachedData.GetUpgrades().Count)
						{
							skillData = DataGlobals.Instance.GetSkillData(_cachedData.GetUpgrades()[i]);
							toShow += string.Format("\n^cffff+{0}", skillData.name);
						}
					}
					for (i = 0; i < auras.Count; i++)
					{
						if (i == 0)
						{
							toShow += string.Format("^cfdcf\nAura Bonuses:");
						}
						if (i < auras.Count)
						{
							skillData = DataGlobals.Instance.GetSkillData(auras[i]);
							toShow += string.Format("\n^cffff+{0}", skillData.name);
						}
					}

				}

				GuiGlobals.Instance.Show2DTooltip(toShow, HelperGlobals.Instance.GetExtraCameraWorldPos());
            }
        }
        else
        {
            GuiGlobals.Instance.ForceHide2DTooltip();
        }
    }
}
