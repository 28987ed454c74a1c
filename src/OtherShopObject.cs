/*
 * Builds and runs a neighbouring shop whose kind comes from its dungeon data. Initialize checks
 * the id, finds the fixture group for the given category, sizes and styles the walls, floor and
 * decor, then sets up the kind. Farms bind crop buttons and load saved crops; restaurants and
 * boutiques bind two shelf tables. Once the restaurant quest is unlocked, Update runs two
 * independent timers, and each one plays a sound and reshuffles one table. The NoEntry object also
 * serves as the open or closed state.
 */
using UnityEngine;

#region

using System.Collections.Generic;

#endregion

public class OtherShopObject : MonoBehaviour
{
	protected string _id;
	protected Transform _categoryTransform;
	/// <summary>
	/// Shop width in shelf units. _InitializeStructure multiplies it by 20, so 6 gives a 120-unit
	/// interior.
	/// </summary>
	private int _gridWidth = 6;
	protected Transform _shopfront, _fixtures, _decoration, _special;
	protected tk2dTiledSprite _ground, _topWall, _floor, _rightWall, _leftWall, _backWall, _carpet;
	protected tk2dSprite _frontMat;
	protected tk2dTiledSprite _leftFence, _rightFence;
	protected tk2dSprite _leftProp, _rightProp;
	protected tk2dSprite _leftDoor, _rightDoor;
	protected GameObject _noEntry;

	private CustomerCharacterObject _cashier;

	// Crop stuff
	protected List<ButtonCrop> _cropButtons;
	/// <summary>
	/// Filled by _InitSimilar in table1, table2 order. _UpdateSimilar relies on index 0 and index 1
	/// for its two timers.
	/// </summary>
	protected List<OtherShopShelfObject> _tableObjects;

	/// <summary>
	/// Elapsed seconds and target interval for the first table (_timestamp, _interval1) and for the
	/// second (_timestamp2, _interval2). The intervals start at 0, so the first unpaused frame with
	/// a nonzero time step fires both timers at once.
	/// </summary>
	private float _timestamp = 0;
	private float _timestamp2 = 0;
	private float _interval1 = 0;
	private float _interval2 = 0;

	#region Setup

	private void Awake()
	{
		// Each named child is required: if one is missing, Find returns null and the dereference
		// that follows throws.
		_shopfront = transform.Find("Shopfront");
		_fixtures = transform.Find("Fixtures");
		_decoration = transform.Find("Decoration");
		_special = transform.Find("Special");

		_noEntry = transform.Find("NoEntry").gameObject;

		Transform wall = _shopfront.Find("WallBase");

		_ground = _shopfront.Find("Ground").GetComponent<tk2dTiledSprite>();
		_topWall = wall.Find("TileTop").GetComponent<tk2dTiledSprite>();
		_floor = _shopfront.Find("Floor").GetComponent<tk2dTiledSprite>();
		_rightWall = wall.Find("TileRight").GetComponent<tk2dTiledSprite>();
		_leftWall = wall.Find("TileLeft").GetComponent<tk2dTiledSprite>();
		_backWall = wall.Find("SlicedWall").GetComponent<tk2dTiledSprite>();
		_carpet = _decoration.Find("Carpet").GetComponent<tk2dTiledSprite>();
		_frontMat = _decoration.Find("Front Mat").GetComponent<tk2dSprite>();
		_leftFence = wall.Find("LeftWall").GetComponent<tk2dTiledSprite>();
		_rightFence = wall.Find("RightWall").GetComponent<tk2dTiledSprite>();
		_leftProp = _decoration.Find("LeftProp").GetComponent<tk2dSprite>();
		_rightProp = _decoration.Find("RightProp").GetComponent<tk2dSprite>();
		_leftDoor = _decoration.Find("LeftDoor").GetComponent<tk2dSprite>();
		_rightDoor = _decoration.Find("RightDoor").GetComponent<tk2dSprite>();

		_cropButtons = new List<ButtonCrop>();
		_tableObjects = new List<OtherShopShelfObject>();
	}

	private void _InitLooks(WorldDataStyle style)
	{
		// Prep Background - Width and maybe cloning of assets
		_InitializeStructure();

		// Do decor
		_InitializeDecor(style);
	}

	/// <summary>
	/// Lays out every structural piece from the interior width. With _gridWidth 6 the width is 120,
	/// giving a 120x120 back wall, a 142x128 wall base, 134x160 ground, a 130x76 floor, a 146x52
	/// roof raised to y 116, side walls 6 wide at x = ±63, and fences 40 wide each.
	/// </summary>
	private void _InitializeStructure()
	{
		// 20 is standard shelf width * how wide we want the shelf
		int width = 20 * _gridWidth;
		int height = 120;

		tk2dSlicedSprite wallBase = _shopfront.Find("WallBase").GetComponent<tk2dSlicedSprite>();
		wallBase.dimensions = new Vector2(width + 24 - 2, height + 8);

		_ground.transform.localPosition = Vector3.zero;
		_ground.dimensions = new Vector2(width + 14, 160);

		// The glow follows the current screen size rather than the shop width, overfilling the
		// view by 20% horizontally and 10% vertically.
		tk2dSlicedSprite glow = _shopfront.Find("Glow").GetComponent<tk2dSlicedSprite>();
		glow.dimensions = new Vector2(Screen.width * 1.2f, Screen.height * 1.1f);

		_topWall.dimensions = new Vector2(width + 24 + 2, 52);
		_topWall.transform.localPosition = new Vector3(0, height - 4);
		_floor.dimensions = (new Vector2(width + 10, 76));
		_rightWall.dimensions = new Vector2(6, height);
		_rightWall.transform.localPosition = new Vector3(width / 2f + 6 - 3, 0);
		_leftWall.dimensions = new Vector2(6, height);
		_leftWall.transform.localPosition = new Vector3(-(width / 2f) - 6 + 3, 0);
		_backWall.dimensions = new Vector2(width, height);

		// Fences keep their authored height, and each outline is resized to match its fence
		// exactly.
		_leftFence.dimensions = new Vector2((width / 2f) - 20, _leftFence.dimensions.y);
		_leftFence.transform.Find("Outline").GetComponent<tk2dSlicedSprite>().dimensions = _leftFence.dimensions;
		_rightFence.dimensions = new Vector2((width / 2f) - 20, _rightFence.dimensions.y);
		_rightFence.transform.Find("Outline").GetComponent<tk2dSlicedSprite>().dimensions = _rightFence.dimensions;

		// Move the props
		_leftProp.transform.localPosition = new Vector3(_leftFence.transform.localPosition.x - _leftFence.dimensions.x,
		                                               _leftProp.transform.localPosition.y, _leftProp.transform.localPosition.z);
		// Each prop sits at the outer end of its fence: the fence's x minus its width on the left,
		// or plus its width on the right, with y and z unchanged.
		_rightProp.transform.localPosition = new Vector3(_rightFence.transform.localPosition.x + _rightFence.dimensions.x,
		                                                _rightProp.transform.localPosition.y, _rightProp.transform.localPosition.z);
	}

	/// <summary>
	/// A null style field keeps the sprite the piece already has for roof, floor, wallpaper and
	/// fence. A null carpet or front mat hides that piece, and a null side decor falls back to the
	/// "Forest_prop000" sprite.
	/// </summary>
	private void _InitializeDecor(WorldDataStyle _currentStyle)
	{
		if (_currentStyle.Roof != null)
		{
			_topWall.SetSprite(_topWall.GetSpriteIdByName(_currentStyle.Roof));
		}
		if (_currentStyle.Floor != null)
		{
			_floor.SetSprite(_floor.GetSpriteIdByName(_currentStyle.Floor));
		}
		if (_currentStyle.Wallpaper != null)
		{
			_backWall.SetSprite(_backWall.GetSpriteIdByName(_currentStyle.Wallpaper));
		}
		if (_currentStyle.Fence != null)
		{
			// One fence name styles both sides.
			_leftFence.SetSprite(_leftFence.GetSpriteIdByName(_currentStyle.Fence));
			_rightFence.SetSprite(_rightFence.GetSpriteIdByName(_currentStyle.Fence));
		}
		if (_currentStyle.Carpet != null)
		{
			_carpet.SetSprite(_carpet.GetSpriteIdByName(_currentStyle.Carpet));
			// Active state is set in both branches, so the result never depends on the object's
			// previous state.
			_carpet.gameObject.SetActive(true);
		}
		else
		{
			_carpet.gameObject.SetActive(false);
		}
		if (_currentStyle.Front_Mat != null)
		{
			_frontMat.SetSprite(_frontMat.GetSpriteIdByName(_currentStyle.Front_Mat));
			_frontMat.gameObject.SetActive(true);
		}
		else
		{
			_frontMat.gameObject.SetActive(false);
		}
		if (_currentStyle.Left_Decor != null)
		{
			_leftProp.SetSprite(_leftProp.GetSpriteIdByName(_currentStyle.Left_Decor));
		}
		else
		{
			_leftProp.SetSprite("Forest_prop000");
		}
		if (_currentStyle.Right_Decor != null)
		{
			_rightProp.SetSprite(_rightProp.GetSpriteIdByName(_currentStyle.Right_Decor));
		}
		else
		{
			_rightProp.SetSprite("Forest_prop000");
		}
	}

	/// <summary>
	/// Roof width plus a 20-unit margin, which is 166 for the default grid. It is only meaningful
	/// after _InitializeStructure has sized the roof.
	/// </summary>
	public float GetRoofWidth()
	{
		return _topWall.dimensions.x + 20f;
	}

	#endregion Setup

	#region MonoBehaviour

	private void Start()
	{
	}

	private void Update()
	{
		// No shop activity happens before the world starts, during setup mode or while paused, and
		// the timers stop accumulating then too.
		if (!GuiGlobals.Instance.IsWorldStarted() || GuiGlobals.Instance.IsSetupMode())
		{
			return;
		}

		if (GuiGlobals.Instance.IsPaused())
		{
			return;
		}

		// Reshuffles start only after the restaurant unlock and apply to any shop kind using this
		// component; with no tables, only the sound plays.
		if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_restaurant))
		{
			_UpdateSimilar();
		}
	}

	#endregion MonoBehaviour

	#region other

	/// <summary>
	/// The shop counts as closed exactly while its NoEntry marker is active.
	/// </summary>
	public bool IsClosed()
	{
		return _noEntry.activeSelf;
	}

	/// <summary>
	/// Checking comes first: a null id or unknown dungeon data logs an error and leaves the shop
	/// unbuilt. The category argument only selects which group under Fixtures is shown, while the
	/// setup routine that runs depends on the dungeon data's own type. An unmatched type
	/// deactivates the whole shop object.
	/// </summary>
	public void Initialize(string id, Constants.DungeonEffect category, bool isClosed)
	{
		_id = id;
		_noEntry.SetActive(isClosed);

		if (!_UpdateGraphics())
		{
			return;
		}

		_categoryTransform = _fixtures.Find(Constants.GetDungeonTypeString(category));

		if (_categoryTransform == null)
		{
			HelperGlobals.Instance.SendMessage(string.Format("Other Shop category {0} does not exist", category),
			                                  Constants.DebugType.Error);
			return;
		}

		DungeonData data = DataGlobals.Instance.GetDungeonDataById(id);

		_InitLooks(data.GetStyleConversion());

		_categoryTransform.gameObject.SetActive(true);

		switch (data.DungeonType)
		{
		case Constants.DungeonEffect.Farm:
			_InitializeAsFarm();
			break;
		case Constants.DungeonEffect.Restaurant:
			_InitializeAsRestaurant();
			break;
		case Constants.DungeonEffect.Stable:
			_InitializeAsStable();
			break;
		case Constants.DungeonEffect.Boutique:
			_InitializeAsBoutique();
			break;
		default:
			gameObject.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// The inverse of IsClosed: true removes the NoEntry marker and false shows it. It does nothing
	/// before Awake has found the marker.
	/// </summary>
	public void EnableShop(bool b = true)
	{
		if (_noEntry != null)
		{
			_noEntry.SetActive(!b);
		}
	}

	#endregion

	#region Graphics

	/// <summary>
	/// Only checks: it returns true when _id is set and has dungeon data, and logs an error for
	/// either failure. It changes no sprites itself.
	/// </summary>
	protected bool _UpdateGraphics()
	{
		if (_id == null)
		{
			HelperGlobals.Instance.SendMessage("Other Shop id is NULL", Constants.DebugType.Error);
			return false;
		}

		DungeonData data = DataGlobals.Instance.GetDungeonDataById(_id);

		if (data == null)
		{
			HelperGlobals.Instance.SendMessage("There is no dungeon data for " + _id, Constants.DebugType.Error);
			return false;
		}

		return true;
	}

	#endregion Graphics

	#region Similar

	/// <summary>
	/// Each timer counts up by frame time. Once past its interval, it plays the poof sound,
	/// restarts from zero, picks a new interval and reshuffles its table if present. The first
	/// interval is Random.Range(12, 27) clamped to 15..30, giving 15 to 27 seconds; the second is
	/// 42 to 57 seconds, already inside its clamp.
	/// </summary>
	private void _UpdateSimilar()
	{
		_timestamp += Time.deltaTime;

		if (_timestamp > _interval1)
		{
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.POOF1);
			_timestamp = 0f;
			_interval1 = Mathf.Clamp(Random.Range(12f, 27f), 15, 30);

			// Guards against the empty table list of non-restaurant, non-boutique shops and
			// against a table destroyed since setup.
			if (_tableObjects.Count > 0 && _tableObjects[0] != null)
			{
				_tableObjects[0].RandomizeArtifacts();
			}
		}

		_timestamp2 += Time.deltaTime;

		if (_timestamp2 > _interval2)
		{
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.POOF1);
			_timestamp2 = 0f;
			_interval2 = Mathf.Clamp(Random.Range(42f, 57f), 30, 100);

			if (_tableObjects.Count > 1 && _tableObjects[1] != null)
			{
				_tableObjects[1].RandomizeArtifacts();
			}
		}
	}

	#endregion Similar

	#region Initialize by type

	// Farm Shop
	private void _InitializeAsFarm()
	{
		// Every direct child of the category group must carry a ButtonCrop. List order is child
		// order, and saved crop indexes refer to that order.
		foreach (Transform tr in _categoryTransform)
		{
			ButtonCrop crop = tr.GetComponent<ButtonCrop>();
			crop.SetParentShop(this);

			_cropButtons.Add(crop);
		}

		// Load the crop data
		foreach (CropStruct crop in GuiGlobals.Instance.GetCurrentWorldCrops())
		{
			// A saved crop's Index picks the button by child position, so an index past the last
			// child throws.
			ButtonCrop item = _cropButtons[crop.Index];
			item.InitFromLoad(crop);
		}
	}

	/// <summary>
	/// Empties both slots and hides both customers on every table. Farms have no tables, so nothing
	/// happens for them.
	/// </summary>
	public void ClearOtherShops()
	{
		for (int i = 0; i < _tableObjects.Count; i++)
		{
			OtherShopShelfObject table = _tableObjects[i];
			table.ResetItems();
		}
	}

	/// <summary>
	/// Requires children named "character", "table1" and "table2" in the category group. table1
	/// becomes the table on the faster timer.
	/// </summary>
	private void _InitSimilar()
	{
		_cashier = _categoryTransform.Find("character").GetComponent<CustomerCharacterObject>();

		_tableObjects.Add(_categoryTransform.Find("table1").GetComponent<OtherShopShelfObject>());
		_tableObjects.Add(_categoryTransform.Find("table2").GetComponent<OtherShopShelfObject>());
	}

	/// <summary>
	/// Each table is given the boutique kind, so its random refills draw boutique items.
	/// </summary>
	private void _InitializeAsBoutique()
	{
		_InitSimilar();

		foreach (OtherShopShelfObject item in _tableObjects)
		{
			item.Initialize(Constants.DungeonEffect.Boutique);
		}
	}

	/// <summary>
	/// Each table is given the restaurant kind, so its random refills draw gifts or restaurant
	/// items.
	/// </summary>
	private void _InitializeAsRestaurant()
	{
		_InitSimilar();

		foreach (OtherShopShelfObject item in _tableObjects)
		{
			item.Initialize(Constants.DungeonEffect.Restaurant);
		}
	}

	/// <summary>
	/// Pauses the shop until the announcement closes. It shows at most one announcement per call,
	/// the restaurant before the boutique. Each tutorial id is marked complete so the announcement
	/// is not shown again.
	/// </summary>
	public void ShowGrandOpening()
	{
		GuiGlobals.Instance.PauseShop();

		if (!PlayerGlobals.Instance.HasSeenTutorial("open_restaurant"))
		{
			// Centres the 2D camera on this shop in x and y while keeping its depth.
			GuiGlobals.Instance.Get2dCamera().transform.position = new Vector3(transform.position.x, transform.position.y,
			                                                                  GuiGlobals.Instance.Get2dCamera().transform.position.z);
			// UnpauseShop is passed as the overlay's close callback, which ends the pause started
			// above.
			GuiGlobals.Instance.ShowMessageOverlay(
			                                      "Cool beans! A [f7ec1f]restaurant[-] has opened next to you!\nThey are proud to serve [FFD035FF]buff items, seeds??, and ..ingredients[-]..? o_O", true, GuiGlobals.Instance.UnpauseShop, true);
			// The restaurant is marked seen, unlocked and enabled immediately, without waiting for
			// the overlay to close.
			PlayerGlobals.Instance.CompleteTutorial("open_restaurant");
			PlayerGlobals.Instance.Unlock(Constants.UnlockId.open_restaurant);
			GuiGlobals.Instance.EnableShop(Constants.DungeonEffect.Restaurant);
		}
		else if (!PlayerGlobals.Instance.HasSeenTutorial("open_boutique"))
		{
			GuiGlobals.Instance.Get2dCamera().transform.position = new Vector3(transform.position.x, transform.position.y,
			                                                                  GuiGlobals.Instance.Get2dCamera().transform.position.z);
			GuiGlobals.Instance.ShowMessageOverlay(
			                                      "Fancy! A [f7ec1f]boutique[-] has opened next to you!\nServices includes brand-spanking new [FFD035FF]apparel[-] as well as [FFD035FF]hairstyle makeovers[-]!", true, GuiGlobals.Instance.UnpauseShop, true);
			PlayerGlobals.Instance.CompleteTutorial("open_boutique");
			GuiGlobals.Instance.EnableShop(Constants.DungeonEffect.Boutique);
			PlayerGlobals.Instance.Unlock(Constants.UnlockId.open_boutique);
		}
	}

	// Stables
	private void _InitializeAsStable()
	{
	}

	#endregion Initialize by type

	#region Setting/Getting

	// The id represents the name of the seed, which has a proper guide
	public bool AddCrop(string id, int pos)
	{
		// An out-of-range pos or a failing SetSeedInfo is logged and returns false. PlantSeed runs
		// only when the seed was set.
		try
		{
			ButtonCrop crop = _cropButtons[pos];
			crop.SetSeedInfo(id);
		}
		catch (System.Exception e)
		{
			HelperGlobals.Instance.SendMessage(e.ToString(), Constants.DebugType.Error);
			return false;
		}

		PlayerGlobals.Instance.PlantSeed();
		return true;
	}

	public void UpdateCrops()
	{
		// The crop list is empty for shops other than farms, so this method and UnwaterAllCrops do
		// nothing there.
		foreach (ButtonCrop crop in _cropButtons)
		{
			crop.UpdateCrop();
		}
	}

	public void UnwaterAllCrops()
	{
		foreach (ButtonCrop crop in _cropButtons)
		{
			crop.WaterPlant(false);
		}
	}

	/// <summary>
	/// Builds a new list on each call and skips buttons with no crop struct, which leaves empty
	/// plots out. Shops other than farms get an empty list.
	/// </summary>
	public List<CropStruct> GetCrops()
	{
		List<CropStruct> crops = new List<CropStruct>();

		foreach (ButtonCrop crop in _cropButtons)
		{
			if (crop.GetCropStruct() != null)
			{
				crops.Add(crop.GetCropStruct());
			}
		}

		return crops;
	}

	#endregion Setting/Getting
}
