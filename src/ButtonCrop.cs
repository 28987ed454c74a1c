/*
 * Runs one crop plot in a shop's garden, where the plot's CropStruct state decides the sprite, the
 * water overlay, the tooltip and what a press does. SetSeedInfo plants a seed and fixes its finish
 * date from the game clock. UpdateCrop either ripens a watered crop or may wilt a dry one.
 * Releasing a press opens the seed menu, waters the plant, clears a weed or harvests, depending on
 * the state. InitFromLoad rebuilds the visuals from saved data, and GetCropStruct hands the data
 * back only when a seed is set.
 */
using UnityEngine;

public class ButtonCrop : MonoBehaviour {

	protected int _index;
	protected string _name;
	protected tk2dSlicedSprite _bg;
	protected tk2dSprite _sprite;
	protected tk2dSlicedSprite _water;

	protected CropStruct _cropInfo;

	protected OtherShopObject _parent;

	// Use this for initialization
	private void Awake() {
		// The plot index is the last character of the GameObject's name, so only a final digit 0–9
		// parses; "Crop3" gives 3, while a failed parse leaves 0 and logs a warning.
		if (!int.TryParse(this.gameObject.name[this.gameObject.name.Length - 1].ToString(), out _index)) {
			HelperGlobals.Instance.SendMessage(string.Format("Button {0} cannot be parsed", this.gameObject.name),Constants.DebugType.Warning);
		}
		_name = "Crop";
		_bg = this.transform.GetComponent<tk2dSlicedSprite>();
		_sprite = this.transform.Find("Sprite").GetComponent<tk2dSprite>();
		// The crop sprite stays hidden until SetGraphic receives a real sprite name.
		_sprite.gameObject.SetActive(false);
		_water = this.transform.Find("Water").GetComponent<tk2dSlicedSprite>();
		// With false this only hides the overlay and leaves the crop state alone, which matters
		// because _cropInfo is created on the next line.
		this.WaterPlant(false);
		_cropInfo = new CropStruct();
	}

	public int GetIndex() {
		return _index;
	}
	
	// Update is called once per frame
	private void Update () {
	}

	/// <summary>
	/// A null name puts back the placeholder and hides the child; any other name shows it with the
	/// child's BoxCollider turned off.
	/// </summary>
	public void SetGraphic(string sprite) {
		if (sprite != null) {
			_sprite.SetSprite(sprite);
			_sprite.GetComponent<BoxCollider>().enabled = false;
			_sprite.gameObject.SetActive(true);
		} else {
			_sprite.SetSprite("qmark00");
			_sprite.gameObject.SetActive(false);
		}
	}

	protected void _SetName(string name) {
		_name = name;
	}

	/// <summary>
	/// Growth days minus the faster-plant bonus, or the special-event instant value when it is
	/// positive, are clamped to 1–10 and added to today; 7 days with a bonus of 2 turns day 12 into
	/// a finish day of 17.
	/// </summary>
	public void SetSeedInfo(string id) {
		EquipmentData _e = DataGlobals.Instance.GetEquipmentById(id);
		// A new object is built from today's date so the additions below work on it and not on the
		// game time object.
		GameTimeObject _day = new GameTimeObject(PlayerGlobals.Instance.GetGameTime().Year,
		                                         PlayerGlobals.Instance.GetGameTime().Month,
		                                         PlayerGlobals.Instance.GetGameTime().Day);
		int _diff = _e.GetDaysGrowth() - PlayerGlobals.Instance.GetFasterPlantBonus();
		
		int _instant = PlayerGlobals.Instance.CheckSpecialEventPrices("planting_instant");
		if (_instant > 0) _diff = _instant;
		
		_diff = Mathf.Clamp(_diff,1,10);
		int _month = 0;
		int _year = 0;
		// A year counts as 336 days and a month as 28 days in this split.
		if (_diff > 336) {
			_year = Mathf.FloorToInt(_diff / 336);
			_diff -= _year * 336;
		}
		if(_diff > 28) {
			_month = Mathf.FloorToInt(_diff / 28f);
			_diff %= 28;
		}

		_day.Day += _diff;
		_day.Month += _month;
		_day.Year += _year;
		_cropInfo.InitInfo(id,_index,_e.GetGrowthResultId(),_day);
		SetGraphic(_e.sprite);
		this._SetName(_e.name);
	}

	/// <summary>
	/// Does nothing for an empty plot. A watered crop that has reached its finish date becomes
	/// Harvestable and takes the result's sprite and name. A crop that is not harvestable and not
	/// showing the water overlay may wilt, unless its seed tolerates going unwatered.
	/// </summary>
	public void UpdateCrop() {
		if (_cropInfo.SeedId == null) {
			return;
		}
		GameTimeObject _day = PlayerGlobals.Instance.GetGameTime();
		if (_cropInfo.State == Constants.CropState.Watered && ( 
			_day.Year > _cropInfo.YearFinish || 
			_day.Month > _cropInfo.MonthFinish ||
			(_day.Year == _cropInfo.YearFinish && _day.Month == _cropInfo.MonthFinish && _day.Day >= _cropInfo.DayFinish) || 
			 (_day.Year == _cropInfo.YearFinish && _day.Month > _cropInfo.MonthFinish))
			) {
			EquipmentData _p = DataGlobals.Instance.GetEquipmentById(_cropInfo.ResultId);
			SetGraphic(_p.sprite);
			this._SetName(_p.name);
			_cropInfo.State = Constants.CropState.Harvestable;
		} else if (_cropInfo.State != Constants.CropState.Harvestable && !_water.gameObject.activeSelf) {
			EquipmentData _e = DataGlobals.Instance.GetEquipmentById(_cropInfo.SeedId);
			if (!_e.DidTolerateUnwatered()) {
				// A crop wilts when the extended liferate is below a roll of 0–98, so a liferate
				// of 99 or more always spares it.
				if (PlayerGlobals.Instance.GetExtendedPlantLiferate() < Random.Range(0,99)) {
					_cropInfo.State = Constants.CropState.Wilted;
					SetGraphic("weed_small");
				}
			}
		}
	}

	/// <summary>
	/// The default of true shows the overlay and marks the crop Watered; false only hides the
	/// overlay.
	/// </summary>
	public void WaterPlant(bool b = true) {
		_water.gameObject.SetActive(b);
		if (b) {
			_cropInfo.State = Constants.CropState.Watered;
		}
	}

	public void SetParentShop(OtherShopObject parent) {
		if (parent != null) {
			_parent = parent;
		} else {
			HelperGlobals.Instance.SendMessage("Parent of crop is null",Constants.DebugType.Error);
		}
	}

	/// <summary>
	/// Replaces the crop data with the saved record and restores the visuals by state. A Watered
	/// record also shows the overlay again so UpdateCrop does not treat the crop as dry. False
	/// comes back only while _cropInfo is unset, which is before Awake has run.
	/// </summary>
	public bool InitFromLoad(CropStruct cropData) {
		if (_cropInfo == null) {
			return false;
		}
		_cropInfo = cropData;
		EquipmentData _seed = DataGlobals.Instance.GetEquipmentById(_cropInfo.SeedId);
		EquipmentData _result = DataGlobals.Instance.GetEquipmentById(_cropInfo.ResultId);
		switch (_cropInfo.State) {
		default:
			break;
		case(Constants.CropState.None):
		case(Constants.CropState.Seed):
			SetGraphic(_seed.sprite);
			this._SetName(_seed.name);
			break;
		case(Constants.CropState.Watered):
			SetGraphic(_seed.sprite);
			this._SetName(_seed.name);
			WaterPlant(true);
			break;
		case(Constants.CropState.Wilted):
			SetGraphic("weed_small");
			break;
		case(Constants.CropState.Harvestable):
			SetGraphic(_result.sprite);
			this._SetName(_result.name);
			break;
		}
		return true;
	}

	/// <summary>
	/// Returns the plot to empty with the placeholder hidden and a fresh CropStruct.
	/// </summary>
	protected void _ResetCrop() {
		SetGraphic(null);
		_cropInfo = new CropStruct();
	}

	/// <summary>
	/// Acts only on release, once the world has started, and only while the parent shop is set and
	/// open.
	/// </summary>
	private void OnPress(bool isPressed) {
		if (!GuiGlobals.Instance.IsWorldStarted()) return;
		
		if (_parent == null || _parent.IsClosed()) {
			GuiGlobals.Instance.ShowSimpleMessage("This seems to be unavailable at the moment...",true);
			return;
		}
		if (isPressed) {
			
		} else {
			switch (_cropInfo.State) {
			default:
				break;
			case (Constants.CropState.None):
				// The seed menu opens only in Normal GUI mode and receives this plot's index.
				if (GuiGlobals.Instance.GetMode() == Constants.GuiMode.Normal) {
					GuiGlobals.Instance.ShowConsumablesMenu(Constants.SellablesCategory.Other,Constants.SpecialCategory.Seed,GetIndex());
				}
				break;
			case (Constants.CropState.Seed):
			case (Constants.CropState.Watered):
				GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.WaterPlant,this.transform, new Vector3(5,5,0));
				GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.SPLASH);
				// Seed and Watered both water the plant, so pressing a watered plant only plays
				// the effect again.
				WaterPlant();
				break;
			case (Constants.CropState.Wilted):
				this._ResetCrop();
				break;
			case (Constants.CropState.Harvestable):

				GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.PRIZE_SLOW);

				// Yield + Extra Crop Bonus
				int _perCrop = DataGlobals.Instance.GetEquipmentById(_cropInfo.SeedId).GetYield(1) + PlayerGlobals.Instance.GetAdditionalHarvest();
				// The harvest is the seed's yield plus the additional-harvest bonus, kept between
				// that bonus and 8; a yield of 3 with a bonus of 2 gives 5, and a yield of 9 with
				// a bonus of 1 gives 8.
				_perCrop = Mathf.Clamp(_perCrop,PlayerGlobals.Instance.GetAdditionalHarvest(),8);
				string message = "You harvested [66ffff]" + DataGlobals.Instance.GetEquipmentById(_cropInfo.ResultId).name + "[-] x[fcb415]" + (_perCrop) + "[-]!";
				EquipmentData _g = DataGlobals.Instance.GetEquipmentById(_cropInfo.SeedId);
				int _seedChance = PlayerGlobals.Instance.GetUpdatedSeedChancePercent(_g.GetBackPercent());
				// A roll of 0–98 below the adjusted seed chance grants a bonus. A seed without
				// growth info gives one of itself; any other seed gives its growth item, yield
				// plus additional seeds, clamped to 0–8.
				if (Random.Range(0,99) < _seedChance) {
					if (_g.GetGrowthInfo() == null) {
						message += " BONUS [66ffff]" + _g.name + "[-] x[fcb415]" + 1 +"[-]";
						PlayerGlobals.Instance.AddHarvestToStorage(_cropInfo.SeedId,1,false);
					} else {
						int _seedCount = _g.GetYield(1) + PlayerGlobals.Instance.GetAdditionalSeeds();
						// _g now refers to the grown item, so the name below comes from that
						// item, not the seed.
						string _growthId = _g.GetGrowthInfo();
						_g = DataGlobals.Instance.GetEquipmentById(_growthId);
						_seedCount = Mathf.Clamp(_seedCount,0,8);
						message += " BONUS [66ffff]" + _g.name + "[-] x[fcb415]" + _seedCount +"[-]";
						PlayerGlobals.Instance.AddHarvestToStorage(_growthId,_seedCount,false);
					}
				}
				GuiGlobals.Instance.RevealAuto(message,DataGlobals.Instance.GetEquipmentById(_cropInfo.ResultId).sprite,"Harvest Success!");
				PlayerGlobals.Instance.AddHarvestToStorage(_cropInfo.ResultId,_perCrop);
				this._ResetCrop();
				break;
			}
		}
	}

	/// <summary>
	/// Returns null for an empty plot, so callers can tell planted plots apart.
	/// </summary>
	public CropStruct GetCropStruct() {
		if (_cropInfo.SeedId == null) return null;
		return _cropInfo;
	}

	/// <summary>
	/// An empty plot always hides the tooltip. Wilted shows "Weed", and other states show _name,
	/// which holds the seed's name after planting and the result's name once the crop is
	/// harvestable.
	/// </summary>
	private void OnHover(bool isOver) {
		if (_cropInfo.State == Constants.CropState.None) {
			GuiGlobals.Instance.ForceHide2DTooltip();
			return;
		}
		
		if (isOver) {
			if (_cropInfo.State == Constants.CropState.Wilted) {
				GuiGlobals.Instance.Show2DTooltip("Weed",HelperGlobals.Instance.GetExtraCameraWorldPos(new Vector3(0,8,0)));
			} else {
				GuiGlobals.Instance.Show2DTooltip(_name,HelperGlobals.Instance.GetExtraCameraWorldPos(new Vector3(0,8,0)));
			}
		} else {
			GuiGlobals.Instance.ForceHide2DTooltip();
		}
	}
}
