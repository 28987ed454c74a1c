/*
 * One display slot on a shelf: it holds an item id, shows its sprite, and tracks a cost percentage
 * and a decaying polish shine that feed its sale price. Items move between the slot and the
 * player's storage through PlayerGlobals. Shelf-wide modifiers come from the parent ShelfObject
 * set by Initialize. GetCurrentPrice combines the item's base cost with gold, shelf, shine,
 * crafting and last-minute bonuses, while BoostStruct and ShelfItemStruct are plain data records.
 */
using UnityEngine;

using System.Collections.Generic;

public class BoostStruct
{
	public string id;
	public int level;
	public float timeRemaining;
}

public class ShelfItemStruct
{
	public string itemId;
	public int shelfItemLocX;
	public int shelfItemLocY;
	public float percentCost;
	public float percentShine;

	public List<BoostStruct> shelfBoosts;
}

public class ShelfItemObject : MonoBehaviour
{
	private GameObject _shiny;
	private GameObject _arrow;

	private string _id;
	/// <summary>
	/// Set together with _id but not cleared by DestroyItem, so it still names the last item after
	/// removal.
	/// </summary>
	private string _idClone;

	private tk2dSprite _sprite;
	private tk2dSprite _shine;
	private BoxCollider _collider;

	private float _percentCost = 1f;
	private float _percentShine = 0f;

	private ShelfObject _parent;

	private PointInt _myPointPos = new PointInt(-1, -1);
	private Vector3 _centerPos;

	public List<BoostStruct> _itemBoosts;

	private GenericCallback<PointInt> _clickCallback;

	private void Awake()
	{
		_sprite = GetComponent<tk2dSprite>();
		_shine = transform.Find("Shine").GetComponent<tk2dSprite>();
		_arrow = transform.Find("Arrow").gameObject;
		_collider = GetComponent<BoxCollider>();

		_itemBoosts = new List<BoostStruct>();
	}

	private void Start()
	{
		ResetShine();
		_shine.gameObject.SetActive(false);
		// The offset where PolishItem places the looping polish effect.
		_centerPos = new Vector3(10, 10, 0);
	}

	private void Update()
	{
		if (GuiGlobals.Instance.IsPaused())
		{
			return;
		}

		_DecayShine();
	}

	/// <summary>
	/// Must run before any parent callback or price query, since those read _parent. The slot
	/// starts empty and does not respond to clicks.
	/// </summary>
	public void Initialize(ShelfObject parent)
	{
		_parent = parent;
		_collider.enabled = false;

		Hide();
	}

	public void EnableCollider(bool b = true)
	{
		if (_collider != null)
		{
			_collider.enabled = b;
		}
	}

	/// <summary>
	/// The callback fires on release (isPressed false), not on press.
	/// </summary>
	private void OnPress(bool isPressed)
	{
		if (!isPressed && _clickCallback != null)
		{
			_clickCallback(_myPointPos);
		}
	}

	public void Show()
	{
		_Show(true);
	}

	/// <summary>
	/// An empty slot shows the "empty00" sprite while the object stays active. HasItem tests this
	/// sprite name rather than _id.
	/// </summary>
	public void Hide()
	{
		_sprite.spriteId = _sprite.GetSpriteIdByName("empty00");
	}

	public void ShowArrow(bool b = true)
	{
		_arrow.SetActive(b);
	}

	public string GetSpriteName()
	{
		// An inactive slot reports no sprite name.
		if (!gameObject.activeSelf)
		{
			return null;
		}

		return _sprite.CurrentSprite.name;
	}

	#region Set Items

	protected void _Show(bool b)
	{
		gameObject.SetActive(b);
	}

	/// <summary>
	/// Returns false on null, or when storage cannot supply the item. Any previous item goes back
	/// to storage first, and in the failure case the slot is left empty.
	/// </summary>
	public bool ChangeItem(string id)
	{
		if (id == null)
		{
			return false;
		}

		ShowArrow(false);

		// Return existing item to storage
		if (_id != null)
		{
			// Must come before the assignment below; after it, the slot would already hold the new
			// id.
			PlayerGlobals.Instance.ReturnDisplayItemToStorage(this, 1);
		}

		_id = id;
		_idClone = _id;

		// The display and a full price are set only when storage supplies one unit. Otherwise
		// DestroyItem clears the new id and hides the slot.
		if (PlayerGlobals.Instance.AddStoredItemToDisplay(this, 1))
		{
			_AddDisplay();
			ResetPercent();
			return true;
		}

		DestroyItem();
		return false;
	}

	/// <summary>
	/// Used when restoring: no storage is consumed and cost and shine are not reset. The sprite is
	/// shown before registration, so it stays shown even if AddLoadedItemToDisplay returns false.
	/// </summary>
	public bool AddFromLoad(string id)
	{
		if (id == null)
		{
			return false;
		}

		_id = id;
		_idClone = _id;

		_AddDisplay();
		return PlayerGlobals.Instance.AddLoadedItemToDisplay(this);
	}

	private void _AddDisplay()
	{
		EquipmentData data = DataGlobals.Instance.GetEquipmentById(_id);
		// Needs equipment data for the id. Resetting the scale after MakePixelPerfect leaves the
		// sprite at scale one.
		_sprite.spriteId = _sprite.GetSpriteIdByName(data.sprite);
		_sprite.MakePixelPerfect();
		_sprite.scale = Vector3.one;
		Show();
	}

	public void DestroyItem()
	{
		_id = null;
		ResetShine();
		ResetPercent();
		Hide();
	}

	/// <summary>
	/// Unlike DestroyItem, this hands the current item back to storage first.
	/// </summary>
	public void RemoveItem()
	{
		if (_id != null)
		{
			PlayerGlobals.Instance.ReturnDisplayItemToStorage(this, 1);
		}

		DestroyItem();
	}

	public bool HasItem()
	{
		return _sprite.CurrentSprite.name != "empty00";
	}

	public string GetItemId()
	{
		return _id;
	}

	public string GetItemIdClone()
	{
		return _idClone;
	}

	#endregion Set Items

	#region Shine

	private void _UpdateShineColor()
	{
		_percentShine = Mathf.Clamp(_percentShine, 0f, 1f);
		_shine.color = new Color(_shine.color.r, _shine.color.g, _shine.color.b, _percentShine);
	}

	/// <summary>
	/// Clamps the value but leaves the colour to the next unpaused Update.
	/// </summary>
	public void SetShine(float set)
	{
		_percentShine = set;
		_percentShine = Mathf.Clamp(_percentShine, 0f, 1f);
	}

	/// <summary>
	/// Runs every unpaused frame and subtracts a fixed amount per frame, not per second, so a decay
	/// of 0.01 empties full shine in 100 frames. At or below zero, the looping particle is
	/// destroyed.
	/// </summary>
	private void _DecayShine()
	{
		// Decay shine
		if (_percentShine > 0f)
		{
			_percentShine -= PlayerGlobals.Instance.GetPolishDecayBonus();
		}
		else if (_shiny != null)
		{
			Destroy(_shiny.gameObject);
		}

		// The clamp here stops shine from staying below zero.
		_UpdateShineColor();
	}

	/// <summary>
	/// Only a slot showing an item can be polished. The old effect is replaced, so at most one runs
	/// per slot.
	/// </summary>
	public void PolishItem()
	{
		if (HasItem())
		{
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.SPARKLE);

			// If we already have shiny, remove it and replace it
			if (_shiny != null)
			{
				Destroy(_shiny.gameObject);
			}

			_shiny =
				(GameObject)
					Instantiate(
				                Resources.Load(DataGlobals.Instance.GetParticleEffectStringId(Constants.ParticleEffect.PolishLooping),
				                               typeof(GameObject)));
			_shiny.transform.parent = transform;
			_shiny.transform.localPosition = _centerPos;

			// Percentage of shiny
			_percentShine = 1f;
		}

		_UpdateShineColor();
	}

	public void ResetShine()
	{
		_percentShine = 0f;
		_UpdateShineColor();

		if (_shiny != null)
		{
			Destroy(_shiny.gameObject);
		}
	}

	public float GetShine()
	{
		return _percentShine;
	}

	#endregion Shine

	#region Percent

	/// <summary>
	/// Not clamped here; GetCurrentPrice clamps before use.
	/// </summary>
	public void SetPercent(float set)
	{
		_percentCost = set;
	}

	/// <summary>
	/// The default step is 0.01, and the result stays within 0 to 1.
	/// </summary>
	public void UpdatePercent(float increase = 0.01f)
	{
		_percentCost += increase;
		_percentCost = Mathf.Clamp(_percentCost, 0f, 1f);
	}

	public void ResetPercent()
	{
		_percentCost = 1f;
	}

	public float GetPercent()
	{
		return _percentCost;
	}

	#endregion Percent

	#region Parent Callback

	/// <summary>
	/// These calls forward to the parent shelf, so they need Initialize first.
	/// </summary>
	public float GetDirtiness()
	{
		return _parent.GetDirtiness();
	}
	public float GetPriceBoost()
	{
		return _parent.GetPriceBoost(_id);
	}

	public int GetFlatPriceBoost()
	{
		return _parent.GetFlatPriceBoost();
	}

	public List<string> GetShelfAuras()
	{
		return _parent.GetAuras();
	}

	#endregion Parent Callback

	// Include Multipliers
	public int GetCurrentPrice(bool showText = true)
	{
		// Whole-number bonuses collect in flatBonus, then the worn base is added and a final
		// percent applied. Example: base 100 at cost 0.8 gives 80; a 10% gold bonus adds 10; a
		// shelf boost of 0.2 plus flat 5 adds 25; with no shine or craft bonus, 35 added to 80
		// makes 115; a last-minute 0.1 adds RoundToInt(11.5) = 12, for 127. No id gives 0.
		if (_id == null)
		{
			return 0;
		}

		// Clamped in place, so the stored values are corrected too.
		_percentCost = Mathf.Clamp(_percentCost, 0f, 1f);
		_percentShine = Mathf.Clamp(_percentShine, 0f, 1f);

		// Not concerned about depth
		Vector3 pos = transform.localPosition;
		pos = transform.TransformPoint(pos);
		pos = Camera.main.WorldToScreenPoint(pos);
		pos.z = 0f;

		// Display detailed breakdown of everything
		int equipCost = DataGlobals.Instance.GetEquipmentById(_id).GetCost();
		int flatBonus = 0;
		int cost = 0;
		string text = null;

		// Adding gold to your coffers
		float goldBonus = (PlayerGlobals.Instance.GetGoldBonus() * 0.01F);
		// The gold bonus adds at most the base cost.
		goldBonus = Mathf.Clamp(goldBonus, 0f, 1f);
		cost = Mathf.RoundToInt(equipCost * goldBonus);
		if (cost != 0)
		{
			flatBonus += cost;
			// Concatenating onto null starts an empty string, so text stays null only when no
			// bonus line was added.
			text += string.Format("^c0f0fGold Bonus +{0:n0}\n", cost);
		}

		// Check in with shelf bonus
		cost = Mathf.RoundToInt(equipCost * GetPriceBoost()) + GetFlatPriceBoost();
		if (cost != 0)
		{
			flatBonus += cost;
			text += string.Format("^c0c0fShelf Bonus +{0:n0}\n", cost);
		}

		// Check in with last minute price changes
		float percent = PlayerGlobals.Instance.GetLastMinutePriceRateChange(0.25f);

		if (percent != 0f)
		{
			text += string.Format("^c090f+{0:n0}% Price Up\n", percent);
		}

		// Percentage Shine
		cost = PlayerGlobals.Instance.GetItemPolishBonus(equipCost, _percentShine) +
				PlayerGlobals.Instance.GetPolishPercentBonus(equipCost, _percentShine);
		if (cost != 0)
		{
			flatBonus += cost;
			text += string.Format("^c060fShine Bonus +{0:n0}\n", cost);
		}

		// Crafting
		if (DataGlobals.Instance.IsCraftedItem(_id))
		{
			cost = PlayerGlobals.Instance.GetAdditionalCraftedPrice(equipCost);
		}
		else
		{
			cost = 0;
		}
		if (cost != 0)
		{
			flatBonus += cost;
			text += string.Format("^c030fCraft Bonus +{0:n0}\n", cost);
		}

		if (showText && text != null)
		{
			GuiGlobals.Instance.ShowAnimatedText(text, pos, 1f, false);
		}

		// Check fortune
		if (flatBonus > Mathf.RoundToInt(equipCost))
		{
			// A fortune point is added on every call where the bonuses exceed the base cost,
			// including calls with showText false.
			PlayerGlobals.Instance.AddFortunePoints(1);
		}

		int spot = Mathf.RoundToInt(equipCost * _percentCost);
		spot += flatBonus;
		spot += Mathf.RoundToInt(spot * percent); // The higher the price...the higher the percent
		return spot;
	}

	/// <summary>
	/// Returns the list itself, so changes made by the caller affect this slot.
	/// </summary>
	public List<BoostStruct> GetItemBoosts()
	{
		return _itemBoosts;
	}
}
