/*
 * Runs one shop scene in Unity. It builds the shop front and its placement grid, places and moves
 * fixtures on that grid, counts the skills that fixtures grant, spawns customers and clickables on
 * timers or in waves, and settles their purchases one at a time. Start caches scene children and
 * creates the collections. Initialize then instantiates the shop prefab, loads player data, places
 * the register and adds neighbouring shops, while SetShopStyle or InitializeGrid builds the
 * background, grid cells and walls for the current level. Grid cells are handed DragOverGridItem
 * and DragOutGridItem, and placed fixtures are handed OnInitClick and OnReleaseClick; all four act
 * on the single focused fixture. Update does nothing until Initialize finishes, and it skips
 * spawning, purchasing and darkness while the GUI reports a pause.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WorldController : MonoBehaviour
{
	/// <summary>
	/// Prefabs and templates assigned in the inspector; each spawn method below instantiates one of
	/// them under a cached parent transform.
	/// </summary>
	public GameObject BackgroundSprite;
	public GameObject GridSprite;
	public GameObject FixtureSprite;
	public GameObject GenericCustomer;
	public GameObject GenericClickable;
	public GameObject GenericPlebian;
	public GameObject ShopInstance;
	public GameObject OtherShop;
	
	public bool debugStart;

	// Keeping track of stuff.
	private GameObject _2dCameraObject;
	/// <summary>
	/// Identify the focused fixture. _SetBuilding sets both of these and ResetCurrentFixture clears
	/// both. Every drag, release and skill method reads them, so they must point at a live fixture
	/// while those methods run.
	/// </summary>
	private string _currentId;
	private string _displayName;
	private GameObject _currentGameObjectFixture;

	// Storing other objects.
	private Transform _background;
	private Transform _mainShop;
	private Transform _grid;
	private Transform _shopfront;
	private Transform _fixtures;
	private Transform _decoration;
	private Transform _special;
	private Transform _characters;
	private Transform _bulkBin;
	private BackgroundScript _dragScript;
	
	// Keeping track of decor.
	private WorldDataStyle _currentStyle;
	private tk2dSlicedSprite _wallOutline;
	private tk2dTiledSprite _ground;
	private tk2dTiledSprite _topWall;
	private tk2dTiledSprite _floor;
	private tk2dTiledSprite _rightWall;
	private tk2dTiledSprite _leftWall;
	private tk2dTiledSprite _backWall;
	private tk2dTiledSprite _carpet;
	private tk2dSprite _frontMat;
	private tk2dTiledSprite _rightFence;
	private tk2dTiledSprite _leftFence;
	private tk2dSprite _leftProp;
	private tk2dSprite _rightProp;
	private tk2dSprite _leftDoor;
	private tk2dSprite _rightDoor;
	
	// Keeping track of the grid.
	private GridObject[,] _gridFixtures;
	private List<CharacterObject> _listCharacters;
	private List<ClickableObject> _listClickables;
	/// <summary>
	/// Cell the focused fixture would snap to. DragOverGridItem sets it to the hovered cell when
	/// the spot is valid and to the fixture's stored location otherwise, and OnReleaseClick moves
	/// the fixture there.
	/// </summary>
	private PointInt _pointPos;
    /// <summary>
    /// Whether the focused fixture's last checked position can be committed.
    /// EvaluateBuildingInProgress only commits the placement when this is true.
    /// </summary>
    private bool _locationOk;
    /// <summary>
    /// Set at the end of Initialize; Update and UnpauseWorld return early until then.
    /// </summary>
    private bool _isInit;    

	// Keep track of buffs and constructables
	private List<ShelfObject> _listShelves;
	private List<CropStruct> _listCrops;
	/// <summary>
	/// Skill id mapped to how many times it is currently applied. Two fixtures granting the same
	/// skill give a count of 2, and RemoveSkillOrBoost counts down without going below zero.
	/// </summary>
	private Dictionary<string, int> _listBuffs;
	
	/// <summary>
	/// At most one neighbouring shop per dungeon type; _AddOtherShops skips a second one of the
	/// same type and logs a warning instead.
	/// </summary>
	private Dictionary<Constants.DungeonEffect, OtherShopObject> _listOtherShops;

	private CharacterObject charObj;	
	/// <summary>
	/// Shop level, 1 to 12 when raised through IncreaseShopLevel. It sets the grid width through
	/// GetShopWidth and the clickable spawn odds.
	/// </summary>
	private int _level = 1;

	private IEnumerator _generateCharacterWave;
	
	/// <summary>
	/// Purchases waiting while another is being settled. QueuePurchase and _UpdatePurchasing hand
	/// them to _TryPurchasing in arrival order.
	/// </summary>
	private Queue<PurchaseItem> _purchaseQueue;
	private bool _purchaseInProgress;
	
	/// <summary>
	/// Three camera overlays with separate roles: _darkness follows the time of day, _darkish is
	/// set by FocusDarkness, and _darkest covers the screen in black during expansion.
	/// </summary>
	private tk2dSlicedSprite _darkness;
	private tk2dSlicedSprite _darkest;
	private tk2dSlicedSprite _darkish;
	
	private HeroCharacterObject _heroObj;

	/// <summary>
	/// Seconds since the last spawn roll and since the last review refresh, both advanced in
	/// _UpdateCharacters.
	/// </summary>
	private float _timestamp;
	private float _timestamp2;
	
	// Initialization Function.
	private void Start()
	{
		// Unity calls Start before the first Update, so these caches and collections exist before
		// Initialize or any spawn method uses them.
		_background = transform.Find("Background");
		_characters = transform.Find("Characters");
		_listCharacters = new List<CharacterObject>();
		_listClickables = new List<ClickableObject>();
		_listShelves = new List<ShelfObject>();
		_listOtherShops = new Dictionary<Constants.DungeonEffect, OtherShopObject>();
		_listCrops = new List<CropStruct>();
		_listBuffs = new Dictionary<string, int>();
		_purchaseQueue = new Queue<PurchaseItem>();
		_currentStyle = new WorldDataStyle();

		_dragScript = Camera.main.transform.Find("Collider").GetComponent<BackgroundScript>();
		_darkness = Camera.main.transform.Find("Darkness").GetComponent<tk2dSlicedSprite>();
		_darkest = Camera.main.transform.Find("Darkest").GetComponent<tk2dSlicedSprite>();
		_darkish = Camera.main.transform.Find("Darkish").GetComponent<tk2dSlicedSprite>();	
		// The same "SelfGraphic" child is read here as a HeroCharacterObject for speech, and later
		// in _InitializeCharacter as a CharacterObject for its look and position.
		_heroObj = transform.Find("SelfGraphic").GetComponent<HeroCharacterObject>();
	}

	/// <summary>
	/// worldName selects the world data whose neighbouring shops are added; shopName is kept as the
	/// display name and handed to PlayerGlobals.
	/// </summary>
	public void Initialize(string worldName, string shopName)
	{	
		_displayName = shopName;
		// Instantiates the shop prefab and finds its parts. _AddAccents below indexes
		// _gridFixtures, which exists only after InitializeGrid has run, and InitializeGrid needs
		// the transforms found here, so the grid must be built between these two steps.
		_InitializeTransforms();
		
		// Load player data.
		PlayerGlobals.Instance.LoadShopData();

		_InitializeCharacter();
		_InitializeModes();

		// Other stuff
		_AddAccents();

		PlayerGlobals.Instance.CompleteTutorial(PlayerGlobals.Instance.GetCurrentWorld());
		PlayerGlobals.Instance.SetWorldName(shopName);
		_AddOtherShops(worldName);
		// Clears the full black cover that DarkestPlz sets during expansion.
		_darkest.color = new Color(0, 0, 0, 0);

		GuiGlobals.Instance.UpdateReviews(_level, true);

		PlayerGlobals.Instance.TriggerSpecialEventText();

		_isInit = true;
	}

	public void ClearCharacters()
	{
		ClearCharactersNoSetup();
		GuiGlobals.Instance.ShowSetupPhase();
	}
	
	/// <summary>
	/// Each child's own teardown runs before the children are destroyed. This expects every child
	/// of the Characters transform to carry a BaseObject component. The lists are emptied
	/// afterwards, so the destroy callbacks that later find nothing in the lists do nothing.
	/// </summary>
	public void ClearCharactersNoSetup()
	{
		BaseObject charScript;
		foreach (Transform child in _characters)
		{
			charScript = child.GetComponent<BaseObject>();
			charScript.DestroyYoSelf();
		}
		HelperGlobals.Instance.DestroyAllChildren(_characters);
		_listCharacters.Clear();
		_listClickables.Clear();
		ClearOtherShops(Constants.DungeonEffect.Restaurant);
		ClearOtherShops(Constants.DungeonEffect.Boutique);
	}
	
	public void SetShopStyle(string name, WorldDataStyle style)
	{
		// The style is stored before the grid is built because _AdjustShopFront finishes by
		// applying _currentStyle through _UpdateAllTheStyles.
		_currentStyle = style;
        InitializeGrid(name);
		_listCrops.Clear();
	}
	
	/// <summary>
	/// The name is passed on as a world id for a WorldData lookup. Each call adds a new set of
	/// background tiles and grid cells under the existing parents.
	/// </summary>
	public void InitializeGrid(string name)
	{
		_AdjustShopFront(name);
	}

	public float Get2dCameraX()
	{
		return _2dCameraObject.transform.localPosition.x;
	}
	
	public tk2dCamera Get2dCamera()
	{
		return _2dCameraObject.GetComponent<tk2dCamera>();
	}

	// Update is called once per frame
	private void Update()
	{               
		// Escape first closes any open windows and unpauses the shop. With no window open it quits
		// through the overlay script. Nothing happens while the build overlap, the right-click
		// container or a wave popup is open.
		if (!_isInit)
		{
			return;
		}
		else if(Input.GetKeyDown(KeyCode.Escape) && !GuiGlobals.Instance.IsBuildOverlapOpen() && !GuiGlobals.Instance.IsRightClickContainerOpen() && !GuiGlobals.Instance.IsPopupWaveActive())
		{
			if(GuiGlobals.Instance.GetNumOpenWindows() > 0)
			{
				GuiGlobals.Instance.CloseAllWindows();
				GuiGlobals.Instance.UnpauseShop();
			}
			else
			{
				GuiGlobals.Instance.GetOverlayScript().KillApp();
			}
		}

		// While paused, no new characters, purchases or darkness changes happen in this frame.
		if (GuiGlobals.Instance.IsPaused())
		{
			return;
		}
		
		_UpdateCharacters();
		
		_UpdatePurchasing();
		
		_UpdateDarkness();
	}
	
	/// <summary>
	/// Stops every tracked customer and clickable. Objects spawned outside the two lists are not
	/// affected.
	/// </summary>
	public void PauseWorld()
	{
		foreach(CharacterObject character in _listCharacters)
		{
			character.StopMoving();
		}
		foreach(ClickableObject clickable in _listClickables)
		{
			clickable.StopMoving();
		}
	}
	
	public void UnpauseWorld()
	{
		if(!_isInit)
		{
			return;
		}

		foreach(CharacterObject character in _listCharacters)
		{
			character.StartMoving();
		}

		foreach(ClickableObject clickable in _listClickables)
		{
			clickable.StartMoving();
		}

		// The first unpause also unlocks Self_Action and refreshes the bottom panel.
		if(!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Self_Action))
		{
			PlayerGlobals.Instance.Unlock(Constants.UnlockId.Self_Action);
			GuiGlobals.Instance.RefreshBottomPanel();
		}
	}

	private void _AddOtherShops(string worldName)
	{
		// Half the shop's pixel width (20 pixels per column), so neighbours start just outside the
		// shop walls on either side.
		float mod = 10.0f * GetShopWidth();
        
		WorldData world = DataGlobals.Instance.GetWorldDataById(worldName);
		DungeonData dungeon;
		GameObject shop;
		OtherShopObject script;
				
		// Slots run outward from the shop and skip 0, which is the shop itself. With 4 ids the
		// start is -2 and the slots are -2, -1, 1, 2. With 5 ids the start is -3 and the slots are
		// -3, -2, -1, 1, 2.
		int index = Mathf.CeilToInt(world.GetOtherShops().Count / 2.0f); // Start from 4 or 5 to the left
		index = -index;
		foreach(string id in world.GetOtherShops())
		{
			dungeon = DataGlobals.Instance.GetDungeonDataById(id);
			// Locked dungeons and duplicate types still use up a slot, because the index advances
			// for every id.
			if(PlayerGlobals.Instance.IsQuestUnlocked(dungeon.unlock) && !_listOtherShops.ContainsKey(dungeon.DungeonType))
			{
				shop = NGUITools.AddChild(gameObject, OtherShop);
				shop.name = id;
				script = shop.GetComponent<OtherShopObject>();
				
	            // auto stays true until the tutorial tied to that shop type has been seen, and is
	            // then passed to the shop's Initialize.
	            bool auto = true;
	            switch(dungeon.DungeonType)
	            {
	                case Constants.DungeonEffect.Restaurant:
	                    if(PlayerGlobals.Instance.HasSeenTutorial("open_restaurant"))
	                    {
	                        auto = false;
	                    }
	                    break;
	                case Constants.DungeonEffect.Boutique:
	                    if(PlayerGlobals.Instance.HasSeenTutorial("open_boutique"))
	                    {
	                        auto = false;
	                    }
	                    break;
	                case Constants.DungeonEffect.Farm:
	                    if(PlayerGlobals.Instance.HasSeenTutorial("obtained_first_seed"))
	                    {
	                        auto = false;
	                    }
	                    break;
	            }

				script.Initialize(id, dungeon.DungeonType, auto);
				
				// Example: index -2 with a roof width of 80 at level 1 (mod 60) gives posX = -160
				// - 60 = -220.
				float posX = index * script.GetRoofWidth();
				posX = (index < 0) ? posX - mod : posX + mod;
				shop.transform.localPosition = new Vector3(posX, 0, 0);
				_listOtherShops.Add(dungeon.DungeonType, script);
			}
			else if(_listOtherShops.ContainsKey(dungeon.DungeonType))
			{
			    HelperGlobals.Instance.SendMessage(string.Format("World Id {0} contains more than one instance of {1}", PlayerGlobals.Instance.GetCurrentWorld(), dungeon.DungeonType), Constants.DebugType.Warning);
			}

            // Steps from -1 straight to 1 so no neighbour lands on the shop's own slot.
            index = (index + 1) == 0 ? index + 2 : index + 1;
		}
	}
	
	private void _AddAccents()
	{
		// The register sits at column 0, row 2, level 1, is not movable, and is given no click
		// callbacks.
		ShelfObject shelf = _AddCustomFixture ("register00", null, null, 0, 2, 100.0f, false, true, false, 1);
		charObj.transform.localPosition = new Vector3(shelf.transform.localPosition.x + 10, shelf.transform.localPosition.y + 5, charObj.transform.localPosition.z);
	}
	
	/// <summary>
	/// Only the carpet, front mat and the two side props can be removed; they are hidden rather
	/// than destroyed. Every other category returns false and leaves the style unchanged.
	/// </summary>
	public bool RemoveDecoration(Constants.DecorationCategory category)
	{
		switch(category)
		{
			case Constants.DecorationCategory.Carpet:
				_currentStyle.Carpet = null;
				_carpet.gameObject.SetActive(false);
				break;
			case Constants.DecorationCategory.Front_Mat:
				_currentStyle.Front_Mat = null;
				_frontMat.gameObject.SetActive(false);
				break;
			case Constants.DecorationCategory.Left_Decor:
				_currentStyle.Left_Decor = null;
				_leftProp.gameObject.SetActive(false);
				break;
			case Constants.DecorationCategory.Right_Decor:
				_currentStyle.Right_Decor = null;
				_rightProp.gameObject.SetActive(false);
				break;
			default:
				return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// s is a decoration id. The matching slot in _currentStyle is swapped to the decoration's
	/// sprite, and the sprite held before is kept in sprite2 so that decoration's global skills can
	/// be taken away before the new ones are added. Returns false for an unknown id or a category
	/// with no case.
	/// </summary>
	public bool UpdateDecoration(string s, bool saveShop)
	{
		DecorationData data = DataGlobals.Instance.GetDecorationData(s);
		if(data == null)
		{
			return false;
		}
		
		string sprite = data.sprite;
		string sprite2 = null;
		switch(data.Type)
		{
			case Constants.DecorationCategory.Roof:
				sprite2 = _currentStyle.Roof;
				_currentStyle.Roof = sprite;
				_topWall.SetSprite(_topWall.GetSpriteIdByName(_currentStyle.Roof));
				break;
			case Constants.DecorationCategory.Floor:
				sprite2 = _currentStyle.Floor;
				_currentStyle.Floor = sprite;
				_floor.SetSprite(_floor.GetSpriteIdByName(_currentStyle.Floor));
				break;
			case Constants.DecorationCategory.Wallpaper:
				sprite2 = _currentStyle.Wallpaper;
				_currentStyle.Wallpaper = sprite;
				_backWall.SetSprite(_backWall.GetSpriteIdByName(_currentStyle.Wallpaper));
				break;
			case Constants.DecorationCategory.Fence:
				sprite2 = _currentStyle.Fence;
				_currentStyle.Fence = sprite;
				_leftFence.SetSprite(_leftFence.GetSpriteIdByName(_currentStyle.Fence));
				_rightFence.SetSprite(_rightFence.GetSpriteIdByName(_currentStyle.Fence));
				break;
			case Constants.DecorationCategory.Carpet:
				sprite2 = _currentStyle.Carpet;
				_currentStyle.Carpet = sprite;
				_carpet.SetSprite(_carpet.GetSpriteIdByName(_currentStyle.Carpet));
				_carpet.gameObject.SetActive(true);
				break;
			case Constants.DecorationCategory.Front_Mat:
				sprite2 = _currentStyle.Front_Mat;
				_currentStyle.Front_Mat = sprite;
				_frontMat.SetSprite(_frontMat.GetSpriteIdByName(_currentStyle.Front_Mat));
				_frontMat.gameObject.SetActive(true);
				break;
			case Constants.DecorationCategory.Doors:
				sprite2 = _currentStyle.Doors;
				_currentStyle.Doors = sprite;
				
				// Door sprites are looked up through the side wall sprites' collections and then
				// set on the door sprites.
				_rightDoor.SetSprite(_rightWall.GetSpriteIdByName(_currentStyle.Doors));
				_leftDoor.SetSprite(_leftWall.GetSpriteIdByName(_currentStyle.Doors));
				break;
			case Constants.DecorationCategory.Left_Decor:
				sprite2 = _currentStyle.Left_Decor;
				_currentStyle.Left_Decor = sprite;
				_leftProp.SetSprite(_leftProp.GetSpriteIdByName(_currentStyle.Left_Decor));
				_leftProp.gameObject.SetActive(true);
				break;
			case Constants.DecorationCategory.Right_Decor:
				sprite2 = _currentStyle.Right_Decor;
				_currentStyle.Right_Decor = sprite;
				_rightProp.SetSprite(_rightProp.GetSpriteIdByName(_currentStyle.Right_Decor));
				_rightProp.gameObject.SetActive(true);
				break;
			default:
				return false;
		}
		
		// When _UpdateAllTheStyles reapplies a stored decoration, sprite2 is the same id that was
		// looked up, so the same effects are removed and then added back.
		DecorationData oldData = DataGlobals.Instance.GetDecorationData(sprite2);
		if(oldData != null)
		{
			foreach(string effectId in oldData.Effects)
			{
				PlayerGlobals.Instance.RemoveGlobalSkill(effectId);
			}
		}
		foreach(string effectId in data.Effects)
		{
			PlayerGlobals.Instance.AddGlobalSkill(effectId);
		}
		
		// Callers that only restore the look pass false, so the shop data is not saved on every
		// reapply.
		if(saveShop)
		{
			PlayerGlobals.Instance.SaveShopData(0);
		}
		return true;
	}

	// Adjusts the grid to the current shop
	private void _AdjustShopFront(string worldName)
	{
	    _InitializeWorld(worldName);

	    // 20 pixels per grid column and a fixed height of 120. At level 1 the width is 6 columns,
	    // so w = 120.
	    int w = 20 * GetShopWidth();
	    int h = 120;
        
        // Get the stuff
        Transform appropriateShopfront = _shopfront.Find("WallBase");
        _wallOutline = appropriateShopfront.GetComponent<tk2dSlicedSprite>();

        _ground = _shopfront.Find("Ground").GetComponent<tk2dTiledSprite>();
        _ground.transform.localPosition = Vector3.zero;
        
        tk2dSlicedSprite glow = _shopfront.Find("Glow").GetComponent<tk2dSlicedSprite>();
        glow.dimensions = new Vector2((Screen.width * 1.2f), (Screen.height * 1.1f));
        
        _topWall = appropriateShopfront.Find("TileTop").GetComponent<tk2dTiledSprite>();
        _floor = _shopfront.Find("Floor").GetComponent<tk2dTiledSprite>();
        _rightWall = appropriateShopfront.Find("TileRight").GetComponent<tk2dTiledSprite>();
        _leftWall = appropriateShopfront.Find("TileLeft").GetComponent<tk2dTiledSprite>();
        _backWall = appropriateShopfront.Find("SlicedWall").GetComponent<tk2dTiledSprite>();
        _carpet = _decoration.Find("Carpet").GetComponent<tk2dTiledSprite>();
        _frontMat = _decoration.Find("Front Mat").GetComponent<tk2dSprite>();
        
		// Adjust size
		_wallOutline.dimensions = new Vector2(w + 24 - 2, h + 8);
		_ground.dimensions = new Vector2(w + 14, 160);

		_topWall.dimensions = new Vector2(w + 24 + 2, 52);
		_topWall.transform.localPosition = new Vector3(0, h - 4, 0);

		_floor.dimensions = new Vector2(w + 14, 76);
		
		_rightWall.dimensions = new Vector2(6, h);
		_rightWall.transform.localPosition = new Vector3(w/2 + 6 - 3, 0, 0);
		
		_leftWall.dimensions = new Vector2(6, h);
		_leftWall.transform.localPosition = new Vector3(-w/2 - 6 + 3, 0, 0);
		
		_backWall.dimensions = new Vector2(w, h);
		
		// Extra background decor
		_leftFence = appropriateShopfront.Find("LeftWall").GetComponent<tk2dTiledSprite>();
		// Each fence spans (w/2) - 20 pixels, 40 at w = 120. Its outline is sized to match, and
		// each prop is placed past the outer end of its fence.
		_leftFence.dimensions = new Vector2((w/2) - 20, _leftFence.dimensions.y);
		_leftFence.transform.Find("Outline").GetComponent<tk2dSlicedSprite>().dimensions = _leftFence.dimensions;

		_rightFence = appropriateShopfront.Find("RightWall").GetComponent<tk2dTiledSprite>();
		_rightFence.dimensions = new Vector2((w/2) - 20, _rightFence.dimensions.y);
		_rightFence.transform.Find("Outline").GetComponent<tk2dSlicedSprite>().dimensions = _rightFence.dimensions;
		
		_leftProp = _decoration.Find("LeftProp").GetComponent<tk2dSprite>();
		_rightProp = _decoration.Find("RightProp").GetComponent<tk2dSprite>();
		_leftDoor = _decoration.Find("LeftDoor").GetComponent<tk2dSprite>();
		_rightDoor = _decoration.Find("RightDoor").GetComponent<tk2dSprite>();
		
		_leftProp.transform.localPosition = new Vector3(_leftFence.transform.localPosition.x - _leftFence.dimensions.x, _leftProp.transform.localPosition.y, _leftProp.transform.localPosition.z);
		_rightProp.transform.localPosition = new Vector3(_rightFence.transform.localPosition.x + _rightFence.dimensions.x, _rightProp.transform.localPosition.y, _rightProp.transform.localPosition.z);

		// Extra stuff
		if(!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Bulk_Bin))
		{
			_BulkBinGet(false);
		}
		else
		{
			bool toggle = true;
			if( PlayerPrefs.HasKey("BulkBinToggle") )
			{
				toggle = (PlayerPrefs.GetInt("BulkBinToggle") == 1) ? true : false;
			}
			PlayerGlobals.Instance.ToggleBulkBin(toggle);
		}

        // Add a listener
        ShopWallScript script = _backWall.GetComponent<ShopWallScript>();
        // The back wall reports trigger entries to _OnShopColliderTriggerEnter, which only logs
        // them.
        script.Initialize(_OnShopColliderTriggerEnter);

		// Reapplies the stored style onto the sprites that were just found.
		_UpdateAllTheStyles();
	}
	
	public void AnimateBin(string msg)
	{
		// The floating text is shown only for a non-empty message. It is placed at the bin's
		// screen position with z set to 0.
		GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.Polish, _bulkBin.transform);
		if(msg != null && msg != string.Empty)
		{
			Vector3 pos = Camera.main.WorldToScreenPoint(_bulkBin.transform.position);
			pos.z = 0;
			GuiGlobals.Instance.ShowAnimatedText(msg, pos, 1.0f, false);
		}		
	}

	private void _OnBulkBinPress()
	{
		GuiGlobals.Instance.ShowBulkBinMenu();
	}

	private void _BulkBinGet(bool b)
	{
		_bulkBin.gameObject.SetActive(b);
	}
    
	/// <summary>
	/// Shows the bin open, with the "Full" child visible only while the bin holds at least one
	/// item.
	/// </summary>
	public void ShowBulkBin()
	{
		if(PlayerGlobals.Instance.GetBulkBinItemsTotalCount() > 0)
		{
			_bulkBin.Find("Full").gameObject.SetActive(true);
		}
		else
		{
			_bulkBin.Find("Full").gameObject.SetActive(false);
		}
		_bulkBin.Find("Cover").gameObject.SetActive(false);
		_BulkBinGet(true);
	}
    
	/// <summary>
	/// Shows the bin closed under its cover. The bin stays active; only _BulkBinGet(false) hides it
	/// completely.
	/// </summary>
	public void HideBulkBin()
	{
		_bulkBin.Find("Full").gameObject.SetActive(false);
		_bulkBin.Find("Cover").gameObject.SetActive(true);
		_BulkBinGet(true);
	}

	/// <summary>
	/// Applies every set slot of _currentStyle through UpdateDecoration without saving. A missing
	/// carpet or front mat is hidden, while a missing side prop falls back to "Forest_prop000" and
	/// stays visible. Always returns true.
	/// </summary>
	private bool _UpdateAllTheStyles()
	{
		// Update the styles.
		if(_currentStyle.Roof != null)
		{
			UpdateDecoration(_currentStyle.Roof, false);
		}
		if(_currentStyle.Floor != null)
		{
			UpdateDecoration(_currentStyle.Floor, false);
		}
		if(_currentStyle.Doors != null)
		{
			UpdateDecoration(_currentStyle.Doors, false);
		}
		if(_currentStyle.Wallpaper != null)
		{
			UpdateDecoration(_currentStyle.Wallpaper, false);
		}
		if(_currentStyle.Fence != null)
		{
			UpdateDecoration(_currentStyle.Fence, false);
		}
		if(_currentStyle.Carpet != null)
		{
			UpdateDecoration(_currentStyle.Carpet, false);
		}
		else
		{
			_carpet.gameObject.SetActive(false);
		}
		if(_currentStyle.Front_Mat != null)
		{
			UpdateDecoration(_currentStyle.Front_Mat, false);
			_frontMat.gameObject.SetActive(true);
		}
		else
		{
			_frontMat.gameObject.SetActive(false);
		}
		if(_currentStyle.Left_Decor != null)
		{
			UpdateDecoration(_currentStyle.Left_Decor, false);
		}
		else
		{
			_leftProp.SetSprite("Forest_prop000");
		}
		if(_currentStyle.Right_Decor != null)
		{
			UpdateDecoration(_currentStyle.Right_Decor, false);
		}
		else
		{
			_rightProp.SetSprite("Forest_prop000");
		}
		return true;
	}
	
	public WorldDataStyle GetCurrentStyle()
	{
		return _currentStyle;
	}
	
	/// <summary>
	/// With a farm present, the cached list is replaced by the farm's own crops. Without one, it
	/// returns what AddCropFromLoad gathered since SetShopStyle last cleared the list.
	/// </summary>
	public List<CropStruct> GetCurrentWorldCrops()
	{
		if(_listOtherShops.ContainsKey(Constants.DungeonEffect.Farm))
		{
            OtherShopObject script = _listOtherShops[Constants.DungeonEffect.Farm];
			_listCrops = script.GetCrops();
        }
        return _listCrops;
	}
	
	// Handler for collisions.
    public void _OnShopColliderTriggerEnter(Collider collider)
	{
	    GameObject driver = collider.gameObject;
	    HelperGlobals.Instance.SendMessage(driver + " is within shop vicinity!", Constants.DebugType.Message);
	}
    
	private void _InitializeModes()
	{
		GuiGlobals.Instance.SetPolishMode(false);
	}
	
	private void _InitializeCharacter()
	{
		// Also called from UpdateCharacterOutfit, so it reapplies the player's current hair,
		// colour, clothing and skin each time.
		charObj = transform.Find("SelfGraphic").GetComponent<CharacterObject>();
		charObj.SetGraphicManually(PlayerGlobals.Instance.GetSelfHair(),
		                           PlayerGlobals.Instance.GetSelfHairColor(),
		                           PlayerGlobals.Instance.GetSelfClothing(),
		                           PlayerGlobals.Instance.GetSelfSkin());
	}

	public void UpdateCharacterOutfit()
	{
		_InitializeCharacter();
	}
	
	// Retrieve commonly used objects
	private void _InitializeTransforms()
	{
		// Each call instantiates a new shop prefab and repoints every cached part to it.
		_2dCameraObject = GameObject.Find("/2D Camera");
		
		GameObject main = NGUITools.AddChild(gameObject, ShopInstance);
		_mainShop = main.transform;
		_shopfront = _mainShop.Find("Shopfront");
		_fixtures = _mainShop.Find("Fixtures");
		_decoration = _mainShop.Find("Decoration");
		_bulkBin = _mainShop.Find("BulkBin");
		// Pressing the bin opens the bulk bin menu.
		_bulkBin.GetComponent<ColliderCallbackSimple>().SetPressCallback(_OnBulkBinPress);
		_special = _mainShop.Find("Special");
		_grid = _shopfront.Find("Grid");
	}

	private void _InitializeWorld(string worldName)
	{
		WorldData data = DataGlobals.Instance.GetWorldDataById(worldName);
		// Background
		_gridFixtures = new GridObject[GetShopWidth(),6];
		// 17 background tiles, 256 pixels apart, from x = -2048 to 2048, each using the world's
		// sky and ground sprites.
		for(int i = -8; i <= 8; i++)
		{
			GameObject obj =  (GameObject)NGUITools.AddChild(_background.gameObject, BackgroundSprite);
			obj.transform.localPosition = new Vector3(i * 256, 0, 0);
			tk2dTiledSprite sky = obj.transform.Find("SkyL").GetComponent<tk2dTiledSprite>();
			sky.SetSprite(data.background_sky);
			tk2dTiledSprite skyr = obj.transform.Find("SkyR").GetComponent<tk2dTiledSprite>();
			skyr.SetSprite(data.background_sky);
			tk2dSlicedSprite ground = obj.transform.Find("Ground").GetComponent<tk2dSlicedSprite>();
			ground.spriteId = ground.GetSpriteIdByName(data.background_ground);
		}

		// Grid Generation
		int mid = GetShopWidth() / 2;
		for(int i = -mid; i < mid; i++)
		{
			for(int j = 0; j < 6; j++)
			{
				GameObject obj =  (GameObject)NGUITools.AddChild(_grid.gameObject, GridSprite);
				obj.transform.localPosition = new Vector3(i * 20, j * 20 + -44, 0);
				GridObject script = obj.GetComponent<GridObject>();
				script.Initialize(i + mid, j, DragOverGridItem, DragOutGridItem);
				// Stored by the coordinates the cell reports, which are the (i + mid, j) it was
				// given just above.
				_gridFixtures[script.GetCoords().x, script.GetCoords().y] = script;
			}
		}

		// Initialize Bulk Bin
		if(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Bulk_Bin))
		{
			ShowBulkBin();
		}

		UnspeakChild();
	}

	public int ReturnShopWidthGridSize()
	{
		return _gridFixtures.GetLength(0);
	}

	public int ReturnShopLengthGridSize()
	{
		return _gridFixtures.GetLength(1);
	}

	/// <summary>
	/// col and row are the hovered cell, used as the lower-left corner of the focused fixture's
	/// footprint of data.cols by data.rows cells. A footprint that runs off the grid or covers
	/// another fixture is blocked; a row the fixture data disallows is invalid. Either one sets
	/// _locationOk to false, and _pointPos then falls back to the fixture's stored location. The
	/// allowed-grid colouring is drawn first and then overdrawn in blue or red for the in-bounds
	/// footprint cells.
	/// </summary>
	public void DragOverGridItem(int col, int row)
	{		
		ShelfObject script = _currentGameObjectFixture.GetComponent<ShelfObject>();
		FixtureData data = DataGlobals.Instance.GetFixtureById(_currentId);
		int hSize = data.cols;
		int vSize = data.rows;
		
		// Check if any space is not possible.
		bool beyondBound = false, foundInvalid = false;
		for(int i = 0; i < hSize; i++)
		{
			for(int j = 0; j < vSize; j++)
			{
				// A cell that already holds this same shelf does not block it, so a fixture can
				// shift onto cells it already covers. The break only leaves the inner loop.
				if(i + col >= _gridFixtures.GetLength(0) || j + row >= _gridFixtures.GetLength(1) || ((!_gridFixtures[i + col, j + row].IsEmpty() && !_gridFixtures[i + col, j + row].IsSelf(_currentGameObjectFixture.GetComponent<ShelfObject>()))))
				{
					beyondBound = true;
					break;
				}
				else if(!data.IsGridRowAllowed(j + row))
				{
				    foundInvalid = true;
				}
			}
		}
		
		_locationOk = !beyondBound && !foundInvalid;
		if(_locationOk)
		{
			_pointPos.x = col; _pointPos.y = row;
		}
		else
		{
			_pointPos.x = script.GetLocationX();
			_pointPos.y = script.GetLocationY();
		}
			
		// Show Auras and Colors.
		_ClearAuras();

		// Show Allowable Grid
		ShowAllowedGrid(GuiGlobals.Instance.GetCurrentBuildFixture());
		
		for(int i = 0; i < hSize; i++)
		{
			for(int j = 0; j < vSize; j++)
			{
				if(i + col >= _gridFixtures.GetLength(0) || j + row >= _gridFixtures.GetLength(1))
				{
					continue;
				}

				if(!_locationOk)
				{
					_gridFixtures[i + col, j + row].SetColor(Color.red, 1.0f);
				}
				else
				{
					_gridFixtures[i + col, j + row].SetColor(Color.blue, 1.0f);
				}

				// Show Aura
				bool hasAura = data.HasAura();
				for(int e = 0; e < script.GetLevel() - 1; e++)
				{
					if(e < data.GetUpgrades().Count)
					{
						SkillData skillData = DataGlobals.Instance.GetSkillData(data.GetUpgrades()[e]);
						if(skillData.category.Contains("_aura"))
						{
							hasAura = true;
						}
					}
				}
				// Draws the aura as the footprint widened by each direction's reach, leaving out
				// its four corner cells. Example: a 2 by 1 fixture at (3,1) with reach 1 on every
				// side covers columns 2 to 5 and rows 0 to 2, without (2,0), (5,0), (2,2) and
				// (5,2). GetGridObject returns null off the grid, so edge cells are skipped. This
				// is redrawn for each footprint cell with the same result.
				if(hasAura && _locationOk)
				{
					int left = _pointPos.x - data.GetReachFromDirection(Constants.Direction.Left);
					int right = _pointPos.x + hSize + data.GetReachFromDirection(Constants.Direction.Right);
					int top = _pointPos.y + vSize + data.GetReachFromDirection(Constants.Direction.Up);
					int bottom = _pointPos.y - data.GetReachFromDirection(Constants.Direction.Down);
					for(int a = left; a < right; a++)
					{
						for(int b = bottom; b < top; b++)
						{
							if(a == left && b == bottom)
							{
								continue;
							}
							else if(a == right-1 && b == bottom)
							{
								continue;
							}
							else if(a == left && b == top-1)
							{
								continue;
							}
							else if(a == right -1 && b == top-1)
							{
								continue;
							}
							GridObject obj = GetGridObject(a, b);
							if(obj != null)
							{
								obj.ShowAura(true);
							}
						}
					}
				}
			}
		}

	}

	/// <summary>
	/// Calls Reset on each in-bounds footprint cell under the hovered corner. This is not the
	/// RemoveItem used by _MakeGridEmpty. Auras are then cleared and the allowed cells turn green
	/// again.
	/// </summary>
	public void DragOutGridItem(int col, int row)
	{
		FixtureData data = DataGlobals.Instance.GetFixtureById(_currentId);
		int hSize = data.cols;
		int vSize = data.rows;
		
		// Release original occupied block
		for(int i = 0; i < hSize; i++)
		{
			for(int j = 0; j < vSize; j++)
			{
				if(i + col >= _gridFixtures.GetLength(0) || j + row >= _gridFixtures.GetLength(1))
				{
					continue;
				}
				_gridFixtures[i + col, j + row].Reset();
			}
		}
		
		// Hide Auras and Colors.
		_ClearAuras();
		
		// Show Allowable Grid
		ShowAllowedGrid(GuiGlobals.Instance.GetCurrentBuildFixture());
	}

	// Sets game grid to empty again.
	public void OnReleaseClick()
	{
		// Commits the drag. If the target area holds another shelf, the fixture snaps back to its
		// stored cell. Otherwise the new cells are marked as held, the old ones are emptied, and
		// the fixture's stored location is updated. Either way the fixture is moved to the cell in
		// _pointPos.
		ShelfObject script = _currentGameObjectFixture.GetComponent<ShelfObject>();
		PointInt fixturePos = new PointInt(script.GetLocationX(), script.GetLocationY());
		if(!_IsAreaEmpty(script, _pointPos.x, _pointPos.y))
		{
			_pointPos = fixturePos;
		}
		else
		{
			_MakeGridNonempty(script, _pointPos.x, _pointPos.y);
			_MakeGridEmpty(script, fixturePos.x, fixturePos.y);
			script.SetGridPoint(_pointPos);
			_locationOk = true;
		}
		_UpdateFixturePosition(_pointPos);
	}
	
	// Holds box display
	public void OnInitClick(ShelfObject script)
	{
		// Update current game object.
		FocusBuilding(script);
	}

	/// <summary>
	/// Focusing also sets the GUI's current build item and pulls the fixture slightly toward the
	/// camera so it draws above the others.
	/// </summary>
	public void FocusBuilding(ShelfObject script)
	{
		GuiGlobals.Instance.SetCurrentBuildItemId(script.GetNonUniqueId());
		_SetBuilding(script);
		_MoveToFront();
	}

	public bool HasFocusBuilding()
	{
		if(_currentId != null  && _currentGameObjectFixture != null)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Turns every cell's collider on or off.
	/// </summary>
	public void EnableGrid(bool b = true)
	{
		for(int i = 0; i < _gridFixtures.GetLength(0); i++)
		{
			for(int j = 0; j < _gridFixtures.GetLength(1); j++)
			{
				GridObject grid = _gridFixtures[i, j];
				grid.EnableCollider(b);
			}
		}
	}

	/// <summary>
	/// Colours green every cell that the cell itself reports as allowed for the item. Other cells
	/// keep their colour.
	/// </summary>
	public void ShowAllowedGrid(ShelfObject item)
	{
		for(int i = 0; i < _gridFixtures.GetLength(0); i++)
		{
			for(int j = 0; j < _gridFixtures.GetLength(1); j++)
			{
				GridObject grid = _gridFixtures[i, j];
				if(grid.IsGridAllowed(item))
				{
				    grid.SetColor(Color.green, 1.0f);	
				}
			}
		}
	}	

	public void HideAllowedGrid()
	{
		for(int i = 0; i < _gridFixtures.GetLength(0); i++)
		{
			for(int j = 0; j < _gridFixtures.GetLength(1); j++)
			{
				GridObject grid = _gridFixtures[i, j];
				grid.Reset();
			}
		}
	}

	protected void _ClearAuras()
	{
		for(int i = 0; i < _gridFixtures.GetLength(0); i++)
		{
			for(int j = 0; j < _gridFixtures.GetLength(1); j++)
			{
				GridObject grid = _gridFixtures[i, j];
				grid.ShowAura(false);
			}
		}		
	}

	/// <summary>
	/// Always answers (0,0), so new fixtures and fixtures taken from storage start at the
	/// bottom-left cell.
	/// </summary>
	protected PointInt _FindClosestAllowableGrid()
	{
		PointInt foo = new PointInt(0, 0);
		return foo;
	}

	// Forgetting currently selected building
	protected void _ResetBuilding(bool store = false, bool showRemovedSkills = true)
	{
		if(_currentGameObjectFixture != null)
		{
			ShelfObject script = _currentGameObjectFixture.GetComponent<ShelfObject>();
			if(store)
			{
				script.PutInStorage(true);
				_RemoveSkills(showRemovedSkills);

				ShelfStruct shelf = PlayerGlobals.Instance.ConvertShelfObjectToStruct(script);
				PlayerGlobals.Instance.AddShelfToStorage(shelf);
			}
			_listShelves.Remove(script);
			_listShelves.TrimExcess();
			_MakeGridEmpty(script, script.GetLocationX(), script.GetLocationY());
			
			// Unity destroys the object at the end of the frame, so ResetCurrentFixture below
			// still finds it and clears its border.
			Destroy(_currentGameObjectFixture);
		}
		_locationOk = true;
		
		ResetCurrentFixture();
		GuiGlobals.Instance.ResetCurrentBuildItemId();
	}

	public bool CurrentFixtureIsFromStorage()
	{
		if(_currentGameObjectFixture == null)
		{
			HelperGlobals.Instance.SendMessage("WorldController:CurrentFixtureIsFromStorage contains null fixture", Constants.DebugType.Error);
			return false;
		}
		ShelfObject script = _currentGameObjectFixture.GetComponent<ShelfObject>();
		return script.IsInStorage();
	}
	
	/// <summary>
	/// Expects a focused fixture; there is no null check here.
	/// </summary>
	public bool CurrentFixtureHasItems()
	{
		ShelfObject script = _currentGameObjectFixture.GetComponent<ShelfObject>();
		if(script.GetNumberItems() > 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Removes the focused fixture and frees its cells without touching skills or storage. Returns
	/// false when nothing is focused.
	/// </summary>
	public bool CancelCreateFromStorage()
	{
		if(_currentGameObjectFixture == null)
		{
			return false;
		}
		ShelfObject script = _currentGameObjectFixture.GetComponent<ShelfObject>();
		_MakeGridEmpty(script, script.GetLocationX(), script.GetLocationY());
		_listShelves.Remove(script);
		_listShelves.TrimExcess();

		Destroy(_currentGameObjectFixture);
		_locationOk = true;
		ResetCurrentFixture();
		
		return true;
	}
	
	/// <summary>
	/// Hides the border and puts the fixture back at z = 0, or keeps the z set by _MoveToFront when
	/// isSnapped is true, then clears the focus.
	/// </summary>
	public void ResetCurrentFixture(bool isSnapped = false)
	{
		if(_currentGameObjectFixture != null)
		{
			_currentGameObjectFixture.GetComponent<ShelfObject>().ShowBorder(false);
			float z = (isSnapped) ? _currentGameObjectFixture.transform.localPosition.z : 0;
			_currentGameObjectFixture.transform.localPosition = new Vector3(_currentGameObjectFixture.transform.localPosition.x, _currentGameObjectFixture.transform.localPosition.y, z);
		}
		
		_currentId = null;
		_currentGameObjectFixture = null;		
	}

	// Selects a fixture. Just focusing, doesn't change anything.
	protected void _SetBuilding(ShelfObject script)
	{
		if(_currentGameObjectFixture != null)
		{
			_currentGameObjectFixture.GetComponent<ShelfObject>().ShowBorder(false);
		}

		_currentId = script.GetNonUniqueId();
		_currentGameObjectFixture = script.gameObject;
		script.ShowBorder(true);
	}

	private void _MoveToFront()
	{
		if(_currentGameObjectFixture == null)
		{
			return;
		}
		_currentGameObjectFixture.transform.localPosition = new Vector3(_currentGameObjectFixture.transform.localPosition.x,
		                                                                _currentGameObjectFixture.transform.localPosition.y,
		                                                                -0.1f);
	}

	private void _ShowAllowableGrid()
	{
	}

	public ShelfObject GetCurrentFixture()
	{
		if(_currentGameObjectFixture == null)
		{
			return null;
		}

		return _currentGameObjectFixture.GetComponent<ShelfObject>();
	}
	
	/// <summary>
	/// Marks every footprint cell as held by the shelf. It keeps going after a refused cell and
	/// returns false if any cell refused. There is no bounds check, so the footprint must fit in
	/// the grid.
	/// </summary>
	protected bool _MakeGridNonempty(ShelfObject script, int col, int row)
	{
		bool possible = true;
		FixtureData data = DataGlobals.Instance.GetFixtureById(script.GetNonUniqueId());
		int hSize = data.cols;
		int vSize = data.rows;
		for(int i = 0; i < hSize; i++)
		{
			for(int j = 0; j < vSize; j++)
			{
				if(!_gridFixtures[i + col, j + row].PutItem(script, false))
				{
					possible = false;
				}
			}
		}
		
		return possible;
	}
	
	/// <summary>
	/// Frees every footprint cell from the given corner; there is no bounds check, and it always
	/// returns true.
	/// </summary>
	protected bool _MakeGridEmpty(ShelfObject script, int col, int row)
	{
		FixtureData data = DataGlobals.Instance.GetFixtureById(script.GetNonUniqueId());
		int hSize = data.cols;
		int vSize = data.rows;
		for(int i = 0; i < hSize; i++)
		{
			for(int j = 0; j < vSize; j++)
			{
				_gridFixtures[i + col, j + row].RemoveItem();
			}
		}

		return true;
	}

	/// <summary>
	/// Returns null for any cell off the grid instead of throwing.
	/// </summary>
	public GridObject GetGridObject(int col, int row)
	{
		if(col < 0 || col >= _gridFixtures.GetLength(0) ||
		   row < 0 || row >= _gridFixtures.GetLength(1))
		{
			return null;
		}
		return _gridFixtures[col, row];
	}

	/// <summary>
	/// Checks against 6 rows and the width for the current level.
	/// </summary>
	private bool _IsValidGrid(int col, int row)
	{
		if(row < 0 || row >= 6 || col < 0 || col >= GetShopWidth())
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Null for a position outside the grid or an empty cell; otherwise the shelf held in that
	/// cell.
	/// </summary>
	public ShelfObject GetGridObjectShelf(int col, int row)
	{
		if(!_IsValidGrid(col, row))
		{
			return null;
		}
		if(_gridFixtures[col, row] != null && _gridFixtures[col, row].IsEmpty())
		{
			return null;
		}
		return _gridFixtures[col, row].GetItemData();
	}

	/// <summary>
	/// True when every footprint cell is empty or already held by this same shelf.
	/// </summary>
	protected bool _IsAreaEmpty(ShelfObject script, int col, int row)
	{
		FixtureData data = DataGlobals.Instance.GetFixtureById(script.GetNonUniqueId());
		int hSize = data.cols;
		int vSize = data.rows;
		for(int i = 0; i < hSize; i++)
		{
			for(int j = 0; j < vSize; j++)
			{
				if(!_gridFixtures[i + col, j + row].IsEmpty() && !_gridFixtures[i + col, j + row].IsSelf(script))
				{
					return false;
				}
			}
		}
    
		return true;
	}

	private void _UpdateFixturePosition(PointInt pointPos)
	{
		// Moves in world space to the cell's position but keeps the fixture's own z, so the draw
		// order set by focusing survives.
		Vector3 key  = new Vector3(_gridFixtures[pointPos.x, pointPos.y].transform.position.x,
		                           _gridFixtures[pointPos.x, pointPos.y].transform.position.y,
		                           _currentGameObjectFixture.transform.position.z);
		_currentGameObjectFixture.transform.position = key;
	}

	// Adds somewhere update the fixture db when customizing.
	protected ShelfObject _AddCustomFixture(string id, GenericCallback<ShelfObject> init, VoidCallback release, int col, int row, float durability, bool movable, bool save, bool store, int level = 1)
	{
		GameObject obj = (GameObject)NGUITools.AddChild(_fixtures.gameObject, FixtureSprite);
		ShelfObject script = obj.GetComponent<ShelfObject>();
		
		// The level is set before Initialize.
		script.SetLevel(level);
		script.Initialize(id, init, release, new PointInt(col, row), durability, movable);
		if(movable)
		{
			FocusBuilding(script);
		}
		
		// Only after positional updates.
		obj.transform.position = new Vector3(_gridFixtures[col, row].transform.position.x,
		                                     _gridFixtures[col, row].transform.position.y,
		                                     0);
		_locationOk = _MakeGridNonempty(script, col, row);

		// Save script and apply skills.
		if(save && _currentId != null)
		{
			// Always passes false here because the branch requires save, so reapplied skills show
			// no popup.
			_ApplySkills(!save);
		}
		_listShelves.Add(script);			
		
		// store only logs an error; the fixture is still added as a world fixture.
		if(store)
		{
			HelperGlobals.Instance.SendMessage(string.Format("Trying to add a stored shelf to the world!"), Constants.DebugType.Error);
		}

		ResetCurrentFixture();

		return script;
	}
	
	/// <summary>
	/// Builds a fixture that comes from storage. It is flagged as stored until
	/// EvaluateBuildingInProgress removes its storage entry. Unlike _AddCustomFixture, it stays
	/// focused and applies no skills.
	/// </summary>
	protected ShelfObject _AddExistingFixture(string id, int level, GenericCallback<ShelfObject> init, VoidCallback release, PointInt loc, float durability, bool movable)
	{
		GameObject obj = (GameObject)NGUITools.AddChild(_fixtures.gameObject, FixtureSprite);
		ShelfObject script = obj.GetComponent<ShelfObject>();
		script.Initialize(id, init, release, loc, durability, movable);
		script.PutInStorage(true);
		script.SetLevel(level);
		if(movable) { FocusBuilding(script); }
		
		// Update positional stuff
		script.UpdateMaxSprite();
		
		obj.transform.position = new Vector3(_gridFixtures[loc.x, loc.y].transform.position.x,
		                                     _gridFixtures[loc.x, loc.y].transform.position.y,
		                                     0);
		_locationOk = _MakeGridNonempty(script, loc.x, loc.y);
		_listShelves.Add(script);
		
		return script;
	}
	
	public void RememberFixturePositions()
	{
	}
	
	public void ResetFixturesBeforeEdit()
	{
	}

	/// <summary>
	/// New fixtures get no skills here; they are applied when the placement is committed in
	/// EvaluateBuildingInProgress.
	/// </summary>
	public ShelfObject CreateNewFixture(string id)
	{
		PointInt grid = _FindClosestAllowableGrid();
		ShelfObject script = _AddCustomFixture(id, OnInitClick, OnReleaseClick, grid.x, grid.y, 100, true, false, false);
		FocusBuilding(script);
		return script;
	}

	public ShelfObject CreateNewFixtureFromSave(string id, int level, PointInt loc, float durability, bool move, bool store)
	{
		// Only the corner cell is checked. A save whose corner is already taken yields null and
		// the fixture is not created.
		if(!_gridFixtures[loc.x, loc.y].IsEmpty())
		{
			return null;
		}
		ShelfObject script = _AddCustomFixture(id, OnInitClick, OnReleaseClick, loc.x, loc.y, durability, move, true, store, level);
		script.ShowBorder(false);
		return script;
	}

	public ShelfObject CreateFixtureFromStorage(string id, int level, float dur)
	{
		ShelfObject script = _AddExistingFixture(id, level, OnInitClick, OnReleaseClick, new PointInt(0, 0), dur, true);
		FocusBuilding(script);
		return script;
	}

	/// <summary>
	/// Applies the focused fixture's base effects, then one upgrade skill for each level above 1.
	/// Level 3 applies upgrades 0 and 1, and levels beyond the upgrade list add nothing.
	/// isFirstTime decides whether popups show. Reads _currentId, so a fixture must be focused.
	/// </summary>
	private void _ApplySkills(bool isFirstTime = true)
	{
		// Get self buff.
		FixtureData data = DataGlobals.Instance.GetFixtureById(_currentId);
		if(data.GetEffects().Count > 0)
		{
			foreach(string e in data.GetEffects())
			{
				ApplySkillOrBoost(e, isFirstTime);
			}
		}

		if(_currentGameObjectFixture == null)
		{
			HelperGlobals.Instance.SendMessage("Apply Skills function current gameObject is null", Constants.DebugType.Warning);
		}
		else
		{
			ShelfObject script = _currentGameObjectFixture.GetComponent<ShelfObject>();
			for(int i = 1; i < script.GetLevel(); i++)
			{
				if(i - 1 < data.GetUpgrades().Count)
				{
					ApplySkillOrBoost(data.GetUpgrades()[i-1], isFirstTime);
				}
			}
		}
	}

	/// <summary>
	/// Adds one to the skill's count, starting it at 0 the first time, and shows a popup when show
	/// is true.
	/// </summary>
	public void ApplySkillOrBoost(string id, bool show = true)
	{
		if(!_listBuffs.ContainsKey(id))
		{
			_listBuffs.Add(id, 0);
		}
		_listBuffs[id]++;
		
		if(show)
		{
		    string fullname = DataGlobals.Instance.GetSkillNameFromId(id);
		    GuiGlobals.Instance.RevealAuto(string.Format("{0} skill applied!", fullname), "gmark00", fullname, 1.5f);
    	}
	}

	/// <summary>
	/// Counts down once, but never below zero. A missing or zero entry is logged instead. The popup
	/// still shows when requested.
	/// </summary>
	public void RemoveSkillOrBoost(string id, bool show = true)
	{
		if(_listBuffs.ContainsKey(id) && _listBuffs[id] > 0)
		{
			_listBuffs[id]--;
		}
		else
		{
			HelperGlobals.Instance.SendMessage(string.Format("{0} effect does not exist", id), Constants.DebugType.Error);
		}

		if(show)
		{
		    string fullname = DataGlobals.Instance.GetSkillNameFromId(id);
		    GuiGlobals.Instance.RevealAuto(string.Format("{0} skill removed.", fullname), "gmark00", fullname, 1.5f);
    	}
	}

	/// <summary>
	/// The reverse of _ApplySkills for the focused fixture. Base effects follow showRemovedSkills,
	/// while upgrade skills are always removed with a popup.
	/// </summary>
	private void _RemoveSkills(bool showRemovedSkills)
	{
		// Get self buff.
		FixtureData data = DataGlobals.Instance.GetFixtureById(_currentId);
		if(data.GetEffects().Count > 0)
		{
			foreach(string e in data.GetEffects())
			{
				RemoveSkillOrBoost(e, showRemovedSkills);
			}
		}
		
		if(_currentGameObjectFixture == null)
		{
			HelperGlobals.Instance.SendMessage(string.Format("Apply Skills function current gameObject is null"), Constants.DebugType.Warning);
		}
		else
		{
			ShelfObject script = _currentGameObjectFixture.GetComponent<ShelfObject>();
			for(int i = 1; i < script.GetLevel(); i++)
			{
				if(i - 1 < data.GetUpgrades().Count)
				{
					RemoveSkillOrBoost(data.GetUpgrades()[i-1], true);
				}
			}
		}
	}
	
	/// <summary>
	/// Turns the arrow on or off for every display item on every tracked shelf.
	/// </summary>
	public void ShowAllDisplayItemArrows(bool b)
	{
		foreach(ShelfObject shelf in _listShelves)
		{
			foreach(KeyValuePair<PointInt, ShelfItemObject> sellable in shelf.GetSellables())
			{
				sellable.Value.ShowArrow(b);
			}
		}
	}

	/// <summary>
	/// Commits the focused fixture when its position is valid. The border is hidden, and skills are
	/// applied unless the GUI is in Edit mode. Returns false when nothing is focused or the spot is
	/// invalid.
	/// </summary>
	public bool EvaluateBuildingInProgress()
	{
		if(_currentGameObjectFixture == null)
		{
			return false;
		}
		if(_locationOk)
		{
			ShelfObject script = _currentGameObjectFixture.GetComponent<ShelfObject>();
			script.ShowBorder(false);
			if(GuiGlobals.Instance.GetMode() != Constants.MenuButton.Edit)
			{
				_ApplySkills();
			}
			
			// A fixture from storage removes its stored entry. A new one is recorded as bought
			// instead; one moved in Edit mode is neither.
			if(GuiGlobals.Instance.CurrentFixtureIsFromStorage())
			{
				_FindAndRemoveShelfStructFromStorage();
			}
			else if(GuiGlobals.Instance.GetMode() != Constants.MenuButton.Edit)
			{	
				FixtureData data = DataGlobals.Instance.GetFixtureById(script.GetNonUniqueId());
				PlayerGlobals.Instance.AddFixtureBought(script.GetNonUniqueId(), data.category, 1);
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Removes the first storage entry whose id and level match the focused fixture, then clears
	/// its stored flag. It assumes GetShelvesInStorage returns the same list on each call. Returns
	/// false, with an error, when nothing is focused or no entry matches.
	/// </summary>
	protected bool _FindAndRemoveShelfStructFromStorage()
	{
		if(_currentGameObjectFixture == null)
		{
			HelperGlobals.Instance.SendMessage("_FindAndRemoveShelfStructFromStorage method has null object", Constants.DebugType.Error);
			return false;
		}
		
		int index = -1;
		ShelfObject shelfObject = _currentGameObjectFixture.GetComponent<ShelfObject>();
		foreach(ShelfStruct s in PlayerGlobals.Instance.GetShelvesInStorage())
		{
			if(s.shelfId == shelfObject.GetNonUniqueId() && s.shelfLevel == shelfObject.GetLevel())
			{
				index = PlayerGlobals.Instance.GetShelvesInStorage().IndexOf(s);
				break;
			}
		}
		if(index != -1)
		{
			PlayerGlobals.Instance.GetShelvesInStorage().RemoveAt(index);
			shelfObject.PutInStorage(false);
			return true;
		}
		else
		{
			HelperGlobals.Instance.SendMessage("_FindAndRemoveShelfStructFromStorage method index not found", Constants.DebugType.Error);
		}
		return false;
	}
	
	/// <summary>
	/// isDestroy counts off the fixture's skills first. In every case the fixture is then removed
	/// without being stored. Always true.
	/// </summary>
	public bool DestroyBuildingInProgress(bool isDestroy)
	{
	    if(isDestroy)
	    {
	        _RemoveSkills(true);
	    }
	    _ResetBuilding(false, true);
		return true;
	}
	
	/// <summary>
	/// Stores the focused fixture in player storage and removes it from the world.
	/// </summary>
	public void AddShelfToStorage(bool showRemovedSkills)
	{
		_ResetBuilding(true, showRemovedSkills);
	}
	
	// For loading a world from save and needs to be called in advance
	public void AddCropFromLoad(CropStruct crop)
	{
	    _listCrops.Add(crop);
	}

	// For planting a seed during normal gameplay	
	public bool PlantSeed(string seedId, int position)
	{
	    if(!_listOtherShops.ContainsKey(Constants.DungeonEffect.Farm))
	    {
	        return false;
        }
        OtherShopObject script = _listOtherShops[Constants.DungeonEffect.Farm];
        return script.AddCrop(seedId, position);
	}
	
	/// <summary>
	/// The crop, enable, grand opening and clear calls below do nothing when that shop type is
	/// absent.
	/// </summary>
	public void UpdateCrops()
	{
        if(!_listOtherShops.ContainsKey(Constants.DungeonEffect.Farm))
        {
            return;
        }
        OtherShopObject script = _listOtherShops[Constants.DungeonEffect.Farm];
        script.UpdateCrops();
	}

	public void UnwaterAllCrops()
	{
        if(!_listOtherShops.ContainsKey(Constants.DungeonEffect.Farm))
        {
            return;
        }
        OtherShopObject script = _listOtherShops[Constants.DungeonEffect.Farm];
        script.UnwaterAllCrops();
    }
	
	public void EnableShop(Constants.DungeonEffect cat, bool enable = true)
	{
		if(!_listOtherShops.ContainsKey(cat))
		{
            return;
		}
		OtherShopObject script = _listOtherShops[cat];
		script.EnableShop(enable);
	}

	public void ShowGrandOpening(Constants.DungeonEffect cat)
	{
		if(!_listOtherShops.ContainsKey(cat))
		{
			return;
		}
		OtherShopObject script = _listOtherShops[cat];
		script.ShowGrandOpening();
	}

	public void ClearOtherShops(Constants.DungeonEffect cat)
	{
	    if(!_listOtherShops.ContainsKey(cat))
		{
			return;
		}
		OtherShopObject script = _listOtherShops[cat];
		script.ClearOtherShops();
	}
	
	/// <summary>
	/// Keeps only the colour's RGB and takes the alpha from the argument.
	/// </summary>
	private void _ForceDarkness(Color color, float alpha)
	{
		_darkness.color = new Color(color.r, color.g, color.b, alpha);
	}

	public void ResetDarkness()
	{
		_ForceDarkness(Color.black, 0f);
	}

	public void FocusDarkness(Color color, float alpha)
	{
		_darkish.color = new Color(color.r, color.g, color.b, alpha);
	}

	private void _UpdateDarkness()
	{
		// The night tint starts halfway through the day: a daytime of 0.3 gives alpha 0, 0.8 gives
		// 0.3, and the alpha never goes above 0.9.
		_ForceDarkness(Color.black, Mathf.Clamp(GuiGlobals.Instance.GetDaytimePercent() - 0.5f, 0f, 0.9f));
	}
    
	public int GetShopWidth()
	{
		// 4 plus 2 per level: 6 columns at level 1 and 28 at level 12.
		return 4 + _level * 2;
	}
    
	public int IncreaseShopLevel(int n = 1)
	{
		// Caps at 12. Example: level 11 plus 3 becomes 12, not 14.
		if(_level + n > 12)
		{
			_level = 12;
		}
		else
		{
			_level += n;
		}
		return _level;
	}

	/// <summary>
	/// Not capped, unlike IncreaseShopLevel.
	/// </summary>
	public void SetWorldLevel(int n)
	{
		_level = n;
	}

	public int GetWorldLevel()
	{
		return _level;
	}

	public string GetWorldName()
	{
		return _displayName;
	}

	// Gets called every frame.
	private void _UpdateCharacters()
	{
		// The timer goes back to 0 instead of carrying over, so each roll waits at least one full
		// interval.
		_timestamp += Time.deltaTime;
		if (_timestamp > PlayerGlobals.Instance.GetCharacterIntervalRate())
		{
			_timestamp = 0f;

			// Customers stop arriving once daytime reaches 0.75, but clickables can still appear.
			if(GuiGlobals.Instance.GetDaytimePercent() < 0.75f)
			{
				_GenerateRandomCharacter();
			}
			
			// Shops below level 4 pass 55 as the rate value and larger shops pass 20.
			// Random.Range(0, 100) gives 0 to 99, so the value returned by GetClickableAppearance
			// acts as a chance in percent.
			int rateModVal = (_level < 4) ? 55 : 20;
			if(UnityEngine.Random.Range(0, 100) < PlayerGlobals.Instance.GetClickableAppearance(rateModVal))
			{
				_GenerateClickable(DataGlobals.Instance.GetRandomClickableId());
			}
		}

		_timestamp2 += Time.deltaTime;
		// Reviews are refreshed every 10 seconds of unpaused play.
		if(_timestamp2 > 10)
		{
		    GuiGlobals.Instance.UpdateReviews(_level, true);
		    _timestamp2 = 0;
	    }
	}

	public void GenerateCharacterWaveById(string id)
	{
		int numChars = PlayerGlobals.Instance.GetWaveSkillBonus();
		StartCoroutine(_GenerateCharacterWaveById(id, numChars));
	}

	private IEnumerator _GenerateCharacterWaveById(string id, int numChars)
	{
		// The integer Random.Range excludes its maximum, so a bonus of 5 spawns 5 to 19
		// characters.
		numChars = UnityEngine.Random.Range(numChars, numChars+15);
		for(int i = 0; i < numChars; i++)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.2f, 1.5f));
			// WaitForSeconds keeps counting during a GUI pause, so this loop holds the spawn until
			// the pause ends.
			while(GuiGlobals.Instance.IsPaused())
			{
				yield return null;
			}			
			_GenerateCharacterById(id, false);
		}
	}
	
	public void GenerateCharacterWave(int numChars=10, float intervalMin=0.1f, float intervalMax=4.0f)
	{
		// A customer influx event adds its bonus on top of the requested count.
		int bonus = PlayerGlobals.Instance.CheckSpecialEventPrices("customer_influx");
		if(bonus > 0) { numChars += bonus; }
		
		StartCoroutine(_GenerateCharacterWave(numChars, intervalMin, intervalMax));

		// Outside the random wave, the merchant arrives while Purchase_Island_Shop is unlocked and
		// Manage_Shops is not, and the noble arrives while Unlock_Second_Shop is unlocked and
		// Unlock_Noble_F is not. Both are marked as on screen.
		if(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Purchase_Island_Shop) && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Manage_Shops))
		{
			_GenerateCharacterById("merchant00", true);
			PlayerGlobals.Instance.AddHeroToScreen(Constants.HeroClass.Merchant, Constants.Gender.Female);
		}
		if(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Second_Shop) && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Noble_F))
		{
			_GenerateCharacterById("noble01", true);
			PlayerGlobals.Instance.AddHeroToScreen(Constants.HeroClass.Noble, Constants.Gender.Female);
		}
	}

	private IEnumerator _GenerateCharacterWave(int numChars, float intervalMin, float intervalMax)
	{
		for(int i = 0; i < numChars; i++)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(intervalMin, intervalMax));
			while(GuiGlobals.Instance.IsPaused())
			{
				yield return null;
			}			
			_GenerateRandomCharacter();
		}
	}

	/// <summary>
	/// Starts at most one queued purchase per frame, and only when none is in progress.
	/// _TryPurchasing clears the flag before returning, so the queue empties one purchase per
	/// frame.
	/// </summary>
	private void _UpdatePurchasing()
	{
		if(_purchaseInProgress)
		{
			return;
		}
		if(_purchaseQueue.Count <= 0)
		{
			return;
		}

		_purchaseInProgress = true;
		PurchaseItem nextPurchase = _purchaseQueue.Dequeue();
		_TryPurchasing(nextPurchase);
	}

	protected void _GenerateClickable(string id)
	{
		GameObject obj =  (GameObject)NGUITools.AddChild(_characters.gameObject, GenericClickable);
		obj.name = id;
		ClickableObject script = obj.GetComponent<ClickableObject>();
		// Every clickable made here flies, and it reports back to _OnClickableDestroy when it is
		// done.
		script.Initialize(id, Constants.GetClickableTypeEnum(id), _OnClickableDestroy, Constants.ClickableType.Flying);
		_listClickables.Add(script);
	}
    
	/// <summary>
	/// Destroys only objects still in the list, so a second callback or one arriving after
	/// ClearCharactersNoSetup does nothing.
	/// </summary>
	protected void _OnClickableDestroy(ClickableObject character)
	{
		if(_listClickables.Remove(character))
		{
			DestroyImmediate(character.gameObject);
		}
	}

	protected void _OnCharacterDestroy(CharacterObject character)
	{
		if(_listCharacters.Remove(character))
		{
			DestroyImmediate(character.gameObject);
		}
	}

	protected void _GenerateCharacterById(string id, bool isSpecial, bool isCalled = false, bool isScripted = false)
	{
		// A null id or a character without an animator is logged and nothing is spawned.
		if(id == null || DataGlobals.Instance.GetCharacterDataById(id).animator == null)
		{
			HelperGlobals.Instance.SendMessage("Error!!! REALLY BAD BUG FROM WORLDCONTROLLER 1434", Constants.DebugType.Error);
			return;
		}

		// Both plebian ids use the plebian prefab, a callback that does nothing near the shop, and
		// are never special. Every other id becomes a customer.
		if(id == "plebian00" || id == "plebian01")
		{
			GameObject obj = (GameObject)NGUITools.AddChild(_characters.gameObject, GenericPlebian);
			CustomerPlebianObject script = obj.GetComponent<CustomerPlebianObject>();
			script.Initialize(id, _OnPlebianNearShop, _OnCharacterDestroy, false, isCalled, isScripted);
			obj.name = id;
			_listCharacters.Add(script);
		}
		else
		{
			GameObject obj = (GameObject)NGUITools.AddChild(_characters.gameObject, GenericCustomer);
			CustomerCharacterObject script = obj.GetComponent<CustomerCharacterObject>();
			script.Initialize(id, _OnCharacterNearShop, _OnCharacterDestroy, isSpecial, isCalled, isScripted);
			obj.name = id;
			_listCharacters.Add(script);
		}
	}

	protected void _GenerateCharactersById(List<string> ids, bool isSpecial, bool isCalled = false, bool isScripted = false)
	{
		for (int i = 0; i < ids.Count; i++)
		{
			if (ids[i] == null || DataGlobals.Instance.GetCharacterDataById(ids[i]).animator == null)
			{
				HelperGlobals.Instance.SendMessage("Error!!! REALLY BAD BUG FROM WORLDCONTROLLER 1459", Constants.DebugType.Error);
				continue;
			}
			GameObject obj = (GameObject)NGUITools.AddChild(_characters.gameObject, GenericCustomer);
			obj.name = ids[i];
			CustomerCharacterObject script = obj.GetComponent<CustomerCharacterObject>();
			script.Initialize(ids[i], _OnCharacterNearShop, _OnCharacterDestroy, isSpecial, isCalled, isScripted);
			// Get the position correct.
			script.TranslateBy((i - (ids.Count / 2.0f) + 1)  * 70, -5);
			_listCharacters.Add(script);
		}
		
		GuiGlobals.Instance.ShowManagementText(ids);
	}
	
	protected void _GenerateRandomCharacter()
	{
		bool isSpecial = false;
		string id = _DetermineCharacterIdToSpawn(ref isSpecial);
		_GenerateCharacterById(id, isSpecial);
	}

	public void GenerateAffinityCharacter(Constants.HeroClass heroClass, Constants.Gender gender)
	{
		string id = DataGlobals.Instance.FindCharacterbyGenderClass(gender, heroClass);
		if(id == null)
		{
			HelperGlobals.Instance.SendMessage(string.Format("{0} {1} does not exist in data.", gender, heroClass), Constants.DebugType.Warning);
			return;
		}
		
		// The hero is marked as on screen before it spawns, so a second call while it is present
		// does nothing.
		if(!PlayerGlobals.Instance.IsOnScreen(heroClass, gender))
		{
			PlayerGlobals.Instance.AddHeroToScreen(heroClass, gender);
			
			_GenerateCharacterById(id, true);
		}
	}

	public void CallCustomer()
	{
		bool isSpecial = false;
		string charId = _DetermineCharacterIdToSpawn(ref isSpecial);
		// A called customer is never special, whatever the spawn choice decided.
		isSpecial = false;
		_GenerateCharacterById(charId, isSpecial, true);
	}

	protected void _OnCharacterNearShop(CharacterObject character)
	{
	    // For a special character: the first time, with the tutorial on, the shop pauses and the
	    // special-character tip is shown. Otherwise, at affinity 15 or more, a successful
	    // Unlock_Park unlock ends the handler with no emotion.
	    if(character.IsSpecial())
	    {
	        if(!PlayerGlobals.Instance.HasSeenTutorial("special_characters") && GuiGlobals.Instance.IsTutorialOn())
	        {
    	        GuiGlobals.Instance.PauseShop();
    	        GuiGlobals.Instance.ShowMessageOverlay(string.Format("Customers with stars on their head are special characters! They can give tips, information, or even gifts if you become close enough!"), true);
    	        PlayerGlobals.Instance.CompleteTutorial("special_characters");
            }
            else if(PlayerGlobals.Instance.GetAffinity(character.GetHeroClass()) >= 15 && PlayerGlobals.Instance.Unlock(Constants.UnlockId.Unlock_Park, character.GetFaceSpriteString()))
            {
                return;
            }
	    }
	    
		int affinity = 0;
		// Random.Range(1, 150) gives 1 to 149, so at affinity 100 the reaction happens 99 times in
		// 149; below 2 it never happens.
		affinity = Mathf.Clamp(PlayerGlobals.Instance.GetAffinity(character.GetHeroClass()), 0, 100);
		if(UnityEngine.Random.Range(1, 150) < affinity)
		{
		    // Higher affinity makes more emotions possible. Affinity 50 gives rate 5, a roll of 0
		    // to 4, and emotion 4 to 8, clamped to the last Emotions entry. When rate rounds to 0
		    // the roll is 0, so the emotion is 4.
		    int rate = Mathf.RoundToInt(affinity / 10.0f);
		    int emotion = UnityEngine.Random.Range(0, rate);
		    emotion = Mathf.Clamp(emotion + 4, 4, System.Enum.GetNames(typeof(Constants.Emotions)).Length - 1);
		    Constants.Emotions emo = (Constants.Emotions)emotion;
            
            string text = string.Empty;
		    switch(emo)
		    {
		        case Constants.Emotions.Blush:
		            if(character.GetHeroGender() == Constants.Gender.Female && PlayerGlobals.Instance.GetPlayerGender() == 'm')
		            {
		                text = string.Format("Hi {0}, looking cute today *^^*", PlayerGlobals.Instance.GetPlayerName());
	                }
		            else if(character.GetHeroGender() == Constants.Gender.Male && PlayerGlobals.Instance.GetPlayerGender() == 'f')
		            {
		                text = string.Format("Hello {0}, you look pretty today", PlayerGlobals.Instance.GetPlayerName());
	                }
	                else
	                {
	                    text = string.Format("Heya {0}, looking snazzy!", PlayerGlobals.Instance.GetPlayerName());
                    }
	                break;
                // Shady, Sad and Tear are shown as Wink, Nerd and Cool, each with a line based on
                // the customer's gender.
                case Constants.Emotions.Shady:
                case Constants.Emotions.Wink:
                    emo = Constants.Emotions.Wink;
                    if(character.GetHeroGender() == Constants.Gender.Male)
		            {
		                text = string.Format("Thanks for the good deals {0}!", PlayerGlobals.Instance.GetPlayerName());
	                }
	                else
	                {
	                    text = string.Format("You give the best bargains {0}!", PlayerGlobals.Instance.GetPlayerName());
                    }
                    break;
                case Constants.Emotions.Nerd:
                case Constants.Emotions.Sad:
                    emo = Constants.Emotions.Nerd;
                    if(character.GetHeroGender() == Constants.Gender.Male)
		            {
		                text = string.Format("Workin' hard, or hardly workin'?", PlayerGlobals.Instance.GetPlayerName());
	                }
	                else
	                {
	                    text = string.Format("Yasss, shopping time!", PlayerGlobals.Instance.GetPlayerName());
                    }
                    break;
                case Constants.Emotions.Cool:
                case Constants.Emotions.Tear:
                    emo = Constants.Emotions.Cool;
                    if(character.GetHeroGender() == Constants.Gender.Male)
		            {
		                text = string.Format("Coolest shop in town!", PlayerGlobals.Instance.GetPlayerName());
	                }
	                else
	                {
	                    text = string.Format("Best shop evar!", PlayerGlobals.Instance.GetPlayerName());
                    }
                    break;
                default:
		            break;
            }
            // An emotion with no case keeps its empty text, so only the emotion is shown.
            if(text != string.Empty) {
                character.ShowText(text, 3.0f, true);
            }
		    character.ForceShowEmotion(emo, true);
		}
	}
	
	/// <summary>
	/// Plebian customers get this as their near-shop callback, so they show no reaction.
	/// </summary>
	protected void _OnPlebianNearShop(CharacterObject character)
	{
	    
	}
    
	/// <summary>
	/// Chooses a random character id and may mark it as special. The six named classes are tied to
	/// their unlock quest. For any other class, an unlocked affinity quest can make it special by
	/// chance, with the hero then marked on screen. Then, if the hero is free and daytime is below
	/// 0.85, it arrives as special while its quest is locked. Otherwise it may be turned special or
	/// swapped for a warrior id.
	/// </summary>
	private string _DetermineCharacterIdToSpawn(ref bool isSpecial)
	{
		string id = DataGlobals.Instance.GetRandomCharacterId();
		CharacterData charData = DataGlobals.Instance.GetCharacterDataById(id);
		
		Constants.UnlockId questId = Constants.UnlockId.None;
		switch(charData.hero_class)
		{
			case Constants.HeroClass.Blacksmith:
				questId = Constants.UnlockId.Unlock_Blacksmith;
				break;
			case Constants.HeroClass.Merchant:
				questId = Constants.UnlockId.Unlock_Merchant;
				break;
			case Constants.HeroClass.Critic:
				questId = Constants.UnlockId.Unlock_Noble_M;
				break;
			case Constants.HeroClass.Noble:
				questId = Constants.UnlockId.Unlock_Noble_F;
				break;
			case Constants.HeroClass.King:
				questId = Constants.UnlockId.Unlock_King;
				break;
			case Constants.HeroClass.Queen:
				questId = Constants.UnlockId.Unlock_Queen;
				break;
			default:
				Constants.UnlockId tempQuestId = DataGlobals.Instance.FindAffinityQuestId(charData.hero_class, charData.gender, PlayerGlobals.Instance.GetAffinity(charData.hero_class));
				if(tempQuestId != Constants.UnlockId.None && !PlayerGlobals.Instance.IsOnScreen(charData.hero_class, charData.gender) && PlayerGlobals.Instance.IsQuestUnlocked(tempQuestId))
				{
					// The integer roll is 0 to 99, so GetPercentSpecialChar works as a chance in
					// percent.
					isSpecial = (UnityEngine.Random.Range(0, 100) < PlayerGlobals.Instance.GetPercentSpecialChar()) ? true : false;
					if(isSpecial && PlayerGlobals.Instance.HasAffinity(charData.hero_class))
					{
						PlayerGlobals.Instance.AddHeroToScreen(charData.hero_class, charData.gender);
					}
					else
					{
						isSpecial = false;
					}
				}
				break;
		}
		
		
		if(!PlayerGlobals.Instance.IsOnScreen(charData.hero_class, charData.gender) && !PlayerGlobals.Instance.IsHeroOnQuest(Constants.GetHeroClassString(charData.hero_class)) && !PlayerGlobals.Instance.IsHeroManaging(Constants.GetHeroClassString(charData.hero_class)) && GuiGlobals.Instance.GetDaytimePercent() < 0.85f)
		{
			if(!PlayerGlobals.Instance.IsQuestUnlocked(questId))
			{
				PlayerGlobals.Instance.AddHeroToScreen(charData.hero_class, charData.gender);
				isSpecial = true;
			}
			else
			{
				if((charData.hero_class == Constants.HeroClass.Pollster || charData.hero_class == Constants.HeroClass.Noble) && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Pollster_Minions))
				{
					// Non bonus affinity characters.
					PlayerGlobals.Instance.AddHeroToScreen(charData.hero_class, charData.gender);
					isSpecial = true;
				}
				else if(charData.hero_class == Constants.HeroClass.King)
				{
					// Once the King or Queen quest is unlocked, these classes spawn as "warrior00"
					// instead.
					id = "warrior00";
				}
				else if(charData.hero_class == Constants.HeroClass.Queen)
				{
					id = "warrior00";
				}
				else if(PlayerGlobals.Instance.GetAffinity(charData.hero_class) >= 10)
				{
					isSpecial = (UnityEngine.Random.Range(0, 100) < PlayerGlobals.Instance.GetPercentSpecialChar()) ? true : false;
					if(isSpecial)
					{
						PlayerGlobals.Instance.AddHeroToScreen(charData.hero_class, charData.gender);
					}
				}
				else if(charData.hero_class == Constants.HeroClass.Crier || charData.hero_class == Constants.HeroClass.Actress || charData.hero_class == Constants.HeroClass.Actor)
				{
					isSpecial = false;
					id = "warrior01";
				}
			}
		}
		return id;
	}

	public void QueuePurchase(string id, ShelfItemObject shelfItemId, CustomerCharacterObject characterId)
	{
		PurchaseItem pi = new PurchaseItem(id, characterId, shelfItemId);
		
		// Waits in line whenever a purchase is running or others are already waiting, so purchases
		// are settled in the order they arrive.
		if(_purchaseInProgress || _purchaseQueue.Count > 0)
		{
			_purchaseQueue.Enqueue(pi);
		}
		else
		{
			_purchaseInProgress = true;
			_TryPurchasing(pi);
		}
	}
	
	public struct PurchaseItem
	{
		public string id;
		public CustomerCharacterObject character;
		public ShelfItemObject item;
		
		public PurchaseItem(string id, CustomerCharacterObject x, ShelfItemObject y)
		{
			this.id = id;
			this.character = x;
			this.item = y;
		}
	}
	
	/// <summary>
	/// Settles one purchase and sends the customer on with a reaction. Checked in order: a null
	/// item, dirt over the tolerance once the polish rag is unlocked, a price percent over the
	/// maximum sell rate, then whether the item is still on display. The in-progress flag is
	/// cleared on every path.
	/// </summary>
	public void _TryPurchasing(PurchaseItem purchaseItem)
	{
		CustomerCharacterObject script = purchaseItem.character;
		Constants.HeroClass character = script.GetHeroClass();
		ShelfItemObject item = purchaseItem.item;
		
		if(item == null)
		{
			HelperGlobals.Instance.SendMessage("Purchasing NULL item.", Constants.DebugType.Error);
			script.ContinueMoving("I changed my mind");
		}
		// Too dirty to buy.
		else if(item.GetDirtiness() > PlayerGlobals.Instance.GetDirtToleranceBonus(true) && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Polish_Rag))
		{
			script.ContinueMoving(Constants.Emotions.Disgust);
		}
		// Too pricey to buy.
		else if(item.GetPercent() * 100f > PlayerGlobals.Instance.GetMaxPercentSellRate(true))
		{
			script.ContinueMoving(Constants.Emotions.Shock);
		}
		else if(PlayerGlobals.Instance.DoesDisplayItemStillExist(ref item, purchaseItem.id))
		{ // We have successfully bought it. 
			string id = item.GetItemId();
			int gold = item.GetCurrentPrice(true);
            EquipmentData data = DataGlobals.Instance.GetEquipmentById(id);
			PlayerGlobals.Instance.AddSessionItem(data.name, gold);
			PlayerGlobals.Instance.AddGold(gold);
			PlayerGlobals.Instance.AddItemSold(id, character, 1, 1);
			// Read before the item leaves the display, which resets its percent.
			bool isBargain = item.GetPercent() < 1f;
			PlayerGlobals.Instance.SubtractItemFromDisplay(item, 1);

			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.KACHING);
			GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.SoldEffect, item.transform, new Vector3(10, 0, 0));
			
			if(isBargain)
			{
				script.ContinueMoving(Constants.Emotions.Bargain);
			}
			else
			{
				script.ContinueMoving(DataGlobals.Instance.GetRandomDecideYesString());
			}
		}
		// We have not successfully bought it.
		else
		{
			script.ContinueMoving(DataGlobals.Instance.GetRandomOutOfStockString());
		}
		_purchaseInProgress = false;
	}

	/// <summary>
	/// Returns the live lists, not copies, so changes made by callers affect this controller.
	/// </summary>
	public List<ShelfObject> GetCurrentWorldShelves()
	{
		return _listShelves;
	}
	
	public Dictionary<string, int> GetCurrentWorldBuffs()
	{
		return _listBuffs;
	}
	
	public void ExpandShop()
	{
		StartCoroutine(_ExpansionHappens());
	}
	
	/// <summary>
	/// Covers the screen in black, raises the level after 0.25 seconds, passes the expansion delay
	/// in days, and after another 0.25 seconds hands ExitShopModule to the transition. The grid is
	/// not rebuilt here.
	/// </summary>
	private IEnumerator _ExpansionHappens()
	{
		GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.CONSTRUCTION);
        DarkestPlz();
        yield return new WaitForSeconds(0.25f);
        IncreaseShopLevel();
        PlayerGlobals.Instance.PassDays(PlayerGlobals.Instance.GetExpansionDelay());
        yield return new WaitForSeconds(0.25f);
        GuiGlobals.Instance.ShowTransition(ExitShopModule);
	}

	public void DarkestPlz()
	{
		_darkest.color = new Color(0, 0, 0, 1.0f);
	}
	
	public void SpeakChild(Constants.Emotions emo, string msg)
	{
		if(_heroObj != null)
		{
		    _heroObj.ShowHeroEmo(emo, msg);
		}
	}
	
	public void UnspeakChild()
	{
        if(_heroObj != null)
		{
		    _heroObj.HideText();
		}
	}
	
	/// <summary>
	/// Removes the camera and the shop without saving; ExitShopModule saves first and then opens
	/// the day-end menu and the world map.
	/// </summary>
	public void DestroyShopDontSave()
	{
		if(_2dCameraObject != null)
		{
			Destroy(_2dCameraObject);
		}
		if(gameObject != null)
		{
			Destroy(gameObject);
		}
	}
	public void ExitShopModule()
	{
		PlayerGlobals.Instance.SaveShopData(0);
		Destroy(_2dCameraObject);
		Destroy(gameObject);
		GuiGlobals.Instance.ShowDayEndMenu(false, true, true);
		GuiGlobals.Instance.ShowWorldMap();
	}

	/// <summary>
	/// Each script spawns a scripted special character; the endings script also passes one day.
	/// </summary>
	public void PlayDecorationScript()
	{
		_GenerateCharacterById("noble01", true, false, true);
	}
	
	public void PlayManagementScript(List<string> availableClasses)
	{
		_GenerateCharactersById(availableClasses, true, false, true);
	}
	
	public void PlayEndingsScript()
	{
		_GenerateCharacterById("merchant00", true, false, true);
		PlayerGlobals.Instance.PassDays(1);
	}
	
	public void PlayVillagerScript(string id)
	{
		_GenerateCharacterById(id, true, false, true);
	}
}
