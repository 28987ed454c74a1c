/*
 * Drives the shop screen's bottom bar. Awake looks up each child button by name and wires its
 * click to a handler, and the rest of the code shows, hides or enables buttons by setup mode and
 * quest unlocks. Two groups share one area: the menu image buttons under Buttons and the
 * collection buttons under Buttons_Collections. The switch button and RefreshSwitchMenu keep the
 * two groups in opposite active states. _RefreshMenu is the central visibility pass, run by Open,
 * the switch and finishing the furnish stage, and it does nothing until the world has started.
 * Exit and map clicks pause the shop and go through a confirmation dialog to either the day-end
 * menu or the world map.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PanelBottomMenu : MonoBehaviour
{
	/// <summary>
	/// Parent of the MenuImageButton children; it and _buttonsCollections are always set to
	/// opposite active states by the switch handler and RefreshSwitchMenu.
	/// </summary>
	private Transform _buttonsTop;
	private Transform _buttonsBot;
	private Transform _buttonsCollections;
	/// <summary>
	/// Holds accent objects named MenuImageButton{n}b, each hidden once its matching menu button is
	/// unlocked.
	/// </summary>
	private Transform _accentTransform;
	
	private UIButton _settingsButton;
	private UIButton _exitButton;
	private UIButton _cheatButton;
	private UIButton _switchButton;
	private UILabel _labelSwitch;
	private UIButton _buttonShopInfo;
	private UIButton _finishButton;
	private UIButton _mapButton;
	
	/// <summary>
	/// Index n holds the button for the MenuButton value n, because Awake inserts each button at
	/// its enum value; Update and Open read index 0 to position the arrow.
	/// </summary>
	private List<UIButton> _menuButtons;
	private List<UIButton> _collectionButtons;
	
	/// <summary>
	/// Tutorial pointer, positioned by Update, EndEarlyTutorial and Open, and hidden by any menu
	/// click, the early-end overlay callback and Close.
	/// </summary>
	private GameObject _arrow;

	private void Awake()
	{
		//Find...
		_buttonsTop = transform.Find(@"Buttons");
		_buttonsBot = transform.Find(@"ButtonsMenu");
		_buttonsCollections = transform.Find(@"Buttons_Collections");
		_accentTransform = transform.Find(@"Accent");
		
		// Each Find here assumes the named child exists; a missing one makes GetComponent throw
		// and ends Awake early, leaving later fields unset.
		_settingsButton = _buttonsBot.Find(@"MenuTextButton0").GetComponent<UIButton>();
		EventDelegate.Add(_settingsButton.onClick, _OnSettingsButtonClicked);
		_cheatButton = _buttonsBot.Find(@"MenuTextButton1").GetComponent<UIButton>();
		EventDelegate.Add(_cheatButton.onClick, _OnCheatButtonClicked);

		_exitButton = _buttonsBot.Find(@"MenuTextButton2").GetComponent<UIButton>();
		EventDelegate.Add(_exitButton.onClick, _OnExitButtonClicked);
		
		_switchButton = _buttonsBot.Find(@"ButtonSwitch").GetComponent<UIButton>();
		EventDelegate.Add(_switchButton.onClick, _OnSwitchButtonClicked);
		_labelSwitch = _switchButton.transform.Find(@"Label").GetComponent<UILabel>();
		// The first label text comes from whatever active state Buttons_Collections has in the
		// scene at this point.
		_UpdateLabelSwitch();
		
		_finishButton = transform.Find(@"FinishButton").GetComponent<UIButton>();
		EventDelegate.Add(_finishButton.onClick, _OnFinishButtonClicked);
		
		_mapButton = transform.Find(@"WorldMapButton").GetComponent<UIButton>();
		// The world map button reuses the exit handler, so it goes through the same pause and
		// confirmation dialog as the exit text button.
		EventDelegate.Add(_mapButton.onClick, _OnExitButtonClicked);
		_buttonShopInfo = transform.Find(@"ShopInfoButton").GetComponent<UIButton>();
		EventDelegate.Add(_buttonShopInfo.onClick, _OnShopInfoButtonClicked);
		
		_menuButtons = new List<UIButton>();
		int tempValue;
		// Each non-negative MenuButton value n maps to a child named MenuImageButton{n}, and its
		// click passes that enum value to _OnMenuButtonClicked through an EventDelegate parameter.
		foreach (Constants.MenuButton menuItem in System.Enum.GetValues(typeof(Constants.MenuButton)))
		{
			// List.Insert at index n needs n to be no larger than the current count, so the
			// non-negative values must run 0, 1, 2 and so on in enum order; values 0, 1, 2 insert
			// like appends, while a jump from 1 to 3 would throw.
			tempValue = (int)menuItem;
			
			if (tempValue < 0)
				continue;
			
			UIButton menuButton = _buttonsTop.Find(@"MenuImageButton" + tempValue).GetComponent<UIButton>();
			// The handler is bound by its name string, which must match the method name below.
			EventDelegate menuClick = new EventDelegate(this, "_OnMenuButtonClicked");
			menuClick.parameters[0] = new EventDelegate.Parameter(menuItem);
			EventDelegate.Add(menuButton.onClick, menuClick);
			
			// Save the button
			_menuButtons.Insert(tempValue, menuButton);
		}
		
		// Find Collections
		_collectionButtons = new List<UIButton>();
		// Same pattern for collections: child CollectionsButton{n}, click to
		// _OnCollectionButtonClicked, and the child's name is reused as the hover id so the hover
		// handlers can find it again.
		foreach (Constants.CollectionButton menuItem in System.Enum.GetValues(typeof(Constants.CollectionButton)))
		{
			tempValue = (int)menuItem;
			
			if (tempValue < 0)
				continue;
			
			string getName = string.Format("CollectionsButton{0}", tempValue);
			UIButton menuButton = _buttonsCollections.Find(getName).GetComponent<UIButton>();
			EventDelegate menuClick = new EventDelegate(this, "_OnCollectionButtonClicked");
			menuClick.parameters[0] = new EventDelegate.Parameter(menuItem);
			EventDelegate.Add(menuButton.onClick, menuClick);
			
			HoverScript hoverScr = _buttonsCollections.Find(getName).GetComponent<HoverScript>();
			hoverScr.SetHoverCallbacks(getName, _OnCollectionHover, _OnCollectionHoverOut);
			
			// Save the button
			_collectionButtons.Insert(tempValue, menuButton);
		}

		_arrow = transform.Find(@"ArrowGO").gameObject;
	}
	
	private void Update()
	{
		// Until the first shelf is built, the arrow follows menu button 0 in world space every
		// frame while keeping its own z.
		if (!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Built_First_Shelf))
		{
			_arrow.transform.position = new Vector3(
				_menuButtons[0].transform.position.x,
				_menuButtons[0].transform.position.y,
				_arrow.transform.position.z);
		}
	}
	
	/// <summary>
	/// Shows the one-time prompt only when no display items are left, the end_early tutorial is
	/// unseen and tutorials are on; CompleteTutorial marks it as seen, so later calls skip it.
	/// </summary>
	public void EndEarlyTutorial()
	{
		if (PlayerGlobals.Instance.GetDisplayItemQuantity() <= 0
			&& !PlayerGlobals.Instance.HasSeenTutorial("end_early")
			&& GuiGlobals.Instance.IsTutorialOn())
		{
			GuiGlobals.Instance.PauseShop();
			GuiGlobals.Instance.ShowMessageOverlay("When you run out of items, you can click GO TO MAP at the bottom right to finish up early and head back to the Map. Or stay and click on random birds...", true, _EndEarlyNotCoroutine, true);
			PlayerGlobals.Instance.CompleteTutorial("end_early");
			// Placed at the map button's local position, raised 15 units on y.
			_arrow.transform.localPosition = new Vector3(
				_mapButton.transform.localPosition.x,
				_mapButton.transform.localPosition.y + 15f,
				_mapButton.transform.localPosition.z);
			_arrow.SetActive(true);
		}
	}
	
	/// <summary>
	/// Callback for the overlay from EndEarlyTutorial; it undoes that method's pause and hides the
	/// arrow.
	/// </summary>
	private void _EndEarlyNotCoroutine()
	{
		GuiGlobals.Instance.UnpauseShop();
		_arrow.SetActive(false);
	}
	
	private IEnumerator _EndEarlyCoroutine()
	{
		yield return new WaitForSeconds(7f);
		GuiGlobals.Instance.UnpauseShop();
		_arrow.SetActive(false);
	}
	
	/// <summary>
	/// The id is the button's own GameObject name, passed to SetHoverCallbacks in Awake, so Find
	/// resolves it back to that button and toggles its Label child.
	/// </summary>
	private void _OnCollectionHover(string id)
	{
		Transform getTr = _buttonsCollections.Find(id);
		getTr.Find("Label").gameObject.SetActive(true);
	}
	
	private void _OnCollectionHoverOut(string id)
	{
		Transform getTr = _buttonsCollections.Find(id);
		getTr.Find("Label").gameObject.SetActive(false);
	}
	
	protected void _OnCollectionButtonClicked(Constants.CollectionButton menuItem)
	{
		GuiGlobals.Instance.ShowCollectionsMenu(menuItem);
	}
	
	/// <summary>
	/// Public wrappers pass a fixed CollectionButton value to the same handler that the wired
	/// collection buttons use.
	/// </summary>
	public void OnBoostsClicked()
	{
		_OnCollectionButtonClicked(Constants.CollectionButton.Boosts);
	}
	
	public void OnDungeonsClicked()
	{
		_OnCollectionButtonClicked(Constants.CollectionButton.Dungeons);
	}
	
	public void OnPetsClicked()
	{
		_OnCollectionButtonClicked(Constants.CollectionButton.Pets);
	}
	
	public void OnQuestsClicked()
	{
		_OnCollectionButtonClicked(Constants.CollectionButton.Quests);
	}
	
	public void OnRecipesClicked()
	{
		_OnCollectionButtonClicked(Constants.CollectionButton.Recipes);
	}
	
	public void OnVillagersClicked()
	{
		_OnCollectionButtonClicked(Constants.CollectionButton.Villagers);
	}
	
	/// <summary>
	/// Any menu click first hides the tutorial arrow. Build opens only in setup mode and Action
	/// only outside it; the other items open their menus in either mode, and unmatched values do
	/// nothing.
	/// </summary>
	protected void _OnMenuButtonClicked(Constants.MenuButton menuItem)
	{
		_arrow.SetActive(false);
		
		switch (menuItem)
		{
		// Setup
		case Constants.MenuButton.Build:
			if (GuiGlobals.Instance.IsSetupMode())
				GuiGlobals.Instance.ShowBuildMenu(true);
			break;
		// Shop
		case Constants.MenuButton.Action:
			if (!GuiGlobals.Instance.IsSetupMode())
				GuiGlobals.Instance.ShowActionMenu(true);
			break;
		case Constants.MenuButton.Craft:
			GuiGlobals.Instance.ShowCraftMenu();
			break;
		case Constants.MenuButton.Merchant:
			GuiGlobals.Instance.ShowMerchantMenu();
			break;
		case Constants.MenuButton.Decorate:
			GuiGlobals.Instance.ShowDecorateMenu();
			break;
		case Constants.MenuButton.Training:
			GuiGlobals.Instance.ShowTrainingMenu();
			break;
		case Constants.MenuButton.Manage:
			GuiGlobals.Instance.ShowSelectManager();
			break;
		case Constants.MenuButton.Salvage:
			GuiGlobals.Instance.ShowInventoryMenu();
			break;
		case Constants.MenuButton.Trunk:
			GuiGlobals.Instance.ShowClosetMenu(Constants.ClosetMode.Owned);
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Setup mode shows the menu image buttons and otherwise the collection buttons; unlike the
	/// switch handler, it leaves the switch label and unlock visibility unchanged.
	/// </summary>
	public void RefreshSwitchMenu()
	{
		if (GuiGlobals.Instance.IsSetupMode())
		{
			_buttonsCollections.gameObject.SetActive(false);
			_buttonsTop.gameObject.SetActive(true);
		}
		else
		{
			_buttonsCollections.gameObject.SetActive(true);
			_buttonsTop.gameObject.SetActive(false);
		}
	}
	
	protected void _OnSettingsButtonClicked()
	{
	}
	
	/// <summary>
	/// Grants a fixed bundle into player state in order: item stacks, rate bonuses, affinities,
	/// companion levels, recipes, affinity points and gold, with no checks between calls.
	/// </summary>
	protected void _OnCheatButtonClicked()
	{
		PlayerGlobals.Instance.AddItemToStorage("boots00", 2);
		PlayerGlobals.Instance.AddItemToStorage("bottle00", 2);
		PlayerGlobals.Instance.AddItemToStorage("potion00", 2);
		PlayerGlobals.Instance.AddItemToStorage("herb00", 2);
		PlayerGlobals.Instance.AddItemToStorage("ring00", 4);
		PlayerGlobals.Instance.AddItemToStorage("necklace00", 4);
		PlayerGlobals.Instance.AddItemToStorage("dagger00", 1);
		PlayerGlobals.Instance.AddItemToStorage("cane00", 1);
		PlayerGlobals.Instance.AddItemToStorage("shield00", 4);
		PlayerGlobals.Instance.AddItemToStorage("staff00", 1);
		PlayerGlobals.Instance.AddItemToStorage("sword00", 1);
		
		PlayerGlobals.Instance.SetBonusToSpecialCharacterRate(50);
		PlayerGlobals.Instance.SetBonusToGiftingRate(100);
		
		PlayerGlobals.Instance.CheatAffinities();
		
		PlayerGlobals.Instance.AddItemToStorage("seeds03", 102);
		PlayerGlobals.Instance.AddItemToStorage("seeds03b", 102);
		PlayerGlobals.Instance.AddItemToStorage("seeds00", 99);
		PlayerGlobals.Instance.AddItemToStorage("seeds02", 99);
		PlayerGlobals.Instance.AddItemToStorage("seeds04", 99);
		PlayerGlobals.Instance.AddItemToStorage("seeds05", 99);
		PlayerGlobals.Instance.AddItemToStorage("seeds06", 101);
		
		PlayerGlobals.Instance.AddItemToStorage("buff_carbs00", 10);
		PlayerGlobals.Instance.AddItemToStorage("buff_carbs01", 10);
		PlayerGlobals.Instance.AddItemToStorage("buff_carbs02", 10);
		PlayerGlobals.Instance.AddItemToStorage("buff_fruit00", 10);
		PlayerGlobals.Instance.AddItemToStorage("buff_fruit01", 10);
		PlayerGlobals.Instance.AddItemToStorage("buff_veg00", 10);
		PlayerGlobals.Instance.AddItemToStorage("buff_sweets00", 10);
		PlayerGlobals.Instance.AddItemToStorage("buff_sweets01", 10);
		PlayerGlobals.Instance.AddItemToStorage("buff_sweets02", 10);
		PlayerGlobals.Instance.AddItemToStorage("buff_sweets03", 10);
		PlayerGlobals.Instance.AddItemToStorage("buff_sweets04", 10);
		PlayerGlobals.Instance.AddItemToStorage("buff_sweets05", 10);
		
		PlayerGlobals.Instance.AddItemToStorage("armorwarrior_horn00", 2);
		PlayerGlobals.Instance.AddItemToStorage("sword00", 10);
		PlayerGlobals.Instance.AddItemToStorage("gun00", 5);
		PlayerGlobals.Instance.AddItemToStorage("walnut00", 100);
		PlayerGlobals.Instance.AddItemToStorage("beak00", 100);
		PlayerGlobals.Instance.AddItemToStorage("scale00", 100);
		PlayerGlobals.Instance.AddItemToStorage("horn00", 100);
		
		PlayerGlobals.Instance.AddItemToStorage("piratehat00", 20);
		PlayerGlobals.Instance.AddItemToStorage("armorwarrior_scale00", 10);
		PlayerGlobals.Instance.AddItemToStorage("gun_walnut00", 10);
		PlayerGlobals.Instance.AddItemToStorage("piratehat_beak00", 10);
		PlayerGlobals.Instance.AddItemToStorage("sword_stone_00", 10);
		
		PlayerGlobals.Instance.LevelUpCompanion("warrior00", 3);
		PlayerGlobals.Instance.LevelUpCompanion("warrior01", 10);
		PlayerGlobals.Instance.LevelUpCompanion("cleric00", 3);
		PlayerGlobals.Instance.LevelUpCompanion("cleric01", 10);
		PlayerGlobals.Instance.LevelUpCompanion("archer00", 3);
		PlayerGlobals.Instance.LevelUpCompanion("archer01", 7);
		PlayerGlobals.Instance.LevelUpCompanion("ninja00", 10);
		PlayerGlobals.Instance.LevelUpCompanion("ninja01", 5);
		PlayerGlobals.Instance.LevelUpCompanion("fighter00", 5);
		PlayerGlobals.Instance.LevelUpCompanion("fighter01", 10);
		PlayerGlobals.Instance.LevelUpCompanion("mage00", 5);
		PlayerGlobals.Instance.LevelUpCompanion("mage01", 10);
		PlayerGlobals.Instance.LevelUpCompanion("bard00", 5);
		PlayerGlobals.Instance.LevelUpCompanion("bard01", 10);
		PlayerGlobals.Instance.LevelUpCompanion("pirate00", 3);
		PlayerGlobals.Instance.LevelUpCompanion("pirate01", 10);
		
		PlayerGlobals.Instance.AddItemToStorage("bottle00", 100);
		PlayerGlobals.Instance.AddItemToStorage("beer00", 100);
		PlayerGlobals.Instance.AddItemToStorage("petal00", 100);
		PlayerGlobals.Instance.AddItemToStorage("stone00", 100);
		PlayerGlobals.Instance.AddItemToStorage("powder00", 100);
		PlayerGlobals.Instance.AddRecipe("bottle_petal00_recipe");
		PlayerGlobals.Instance.AddRecipe("bottle_powder00_recipe");
		PlayerGlobals.Instance.AddRecipe("bottle_stone00_recipe");
		
		PlayerGlobals.Instance.AddRecipe("beer_scale00_recipe");
		PlayerGlobals.Instance.AddRecipe("beer_horn00_recipe");
		PlayerGlobals.Instance.AddRecipe("gun_walnut00_recipe");
		PlayerGlobals.Instance.AddRecipe("piratehat_beak00_recipe");
		PlayerGlobals.Instance.AddRecipe("sword_stone_00_recipe");
		
			PlayerGlobals.Instance.AddAffinityPoints("warrior00", 10);
		PlayerGlobals.Instance.AddAffinityPoints("warrior01", 10);
		PlayerGlobals.Instance.AddAffinityPoints("cleric01", 10);
		PlayerGlobals.Instance.AddAffinityPoints("archer00", 10);
		PlayerGlobals.Instance.AddAffinityPoints("ninja00", 10);
		PlayerGlobals.Instance.AddAffinityPoints("fighter01", 10);
		PlayerGlobals.Instance.AddAffinityPoints("mage00", 10);
		PlayerGlobals.Instance.AddAffinityPoints("mage01", 10);
		PlayerGlobals.Instance.AddAffinityPoints("bard00", 10);
		PlayerGlobals.Instance.AddAffinityPoints("bard01", 10);
		PlayerGlobals.Instance.AddAffinityPoints("pirate00", 10);
		PlayerGlobals.Instance.AddAffinityPoints("pirate01", 5);
		
		PlayerGlobals.Instance.AddGold(1500000);
	}

	/// <summary>
	/// Acts only in setup mode, showing the finish button once Place_Item is unlocked and hiding it
	/// before that; outside setup mode the button's state is left as it is.
	/// </summary>
	protected void _CheckFinishButton()
	{
		if (GuiGlobals.Instance.IsSetupMode())
		{
			if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Place_Item))
			{
				_finishButton.gameObject.SetActive(true);
			}
			else
			{
				_finishButton.gameObject.SetActive(false);
			}
		}
	}
	
	public void EnableWorldMapButton()
	{
		_mapButton.gameObject.SetActive(true);
	}
	
	public void DisableWorldMapButton()
	{
		_mapButton.gameObject.SetActive(false);
	}
	
	protected void _OnFinishButtonClicked()
	{
		// Confirming runs _FinishFurnishStage; no cancel callback is given.
		GuiGlobals.Instance.ShowSimpleOptionMessage("By clicking this button you will not be able to edit your shop or add merchandise for today. Continue?", true, _FinishFurnishStage , null);
	}
	
	protected void _OnShopInfoButtonClicked()
	{
		GuiGlobals.Instance.ShowBoostsMenu();
	}
	
	/// <summary>
	/// StartWorld runs before _RefreshMenu, which returns early while IsWorldStarted is false.
	/// </summary>
	protected void _FinishFurnishStage()
	{
		GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.SUCCESS, 1);
		
		GuiGlobals.Instance.StartWorld();
		_finishButton.gameObject.SetActive(false);
		
		if (PlayerGlobals.Instance.HasSeenFurnishWarning())
		{
			GuiGlobals.Instance.ShowAllDisplayItemArrows(false);
		}
		
		GuiGlobals.Instance.ShowAllDisplayItemArrows(false);
		_RefreshMenu();
	}
	
	protected void _OnExitButtonClicked()
	{
		// The shop is paused before asking, and _CancelExit is the path that unpauses it; both
		// messages use the same callbacks, and only the text depends on setup mode.
		GuiGlobals.Instance.PauseShop();
		if (!GuiGlobals.Instance.IsSetupMode())
		{
			GuiGlobals.Instance.ShowSimpleOptionMessage("This action will end the current day. Continue?", true, _EndEarly , _CancelExit);
		}
		else
		{
			GuiGlobals.Instance.ShowSimpleOptionMessage("This action will cancel Shop Mode and take you back to the world map. Continue?", true, _EndEarly , _CancelExit);
		}
	}
	
	/// <summary>
	/// When CheckPreemptiveExit is true, the day-end menu is shown instead of leaving; otherwise
	/// the mode is cleared to None, the shop scene is killed and the world map is shown, in that
	/// order.
	/// </summary>
	protected void _EndEarly()
	{
		if (GuiGlobals.Instance.CheckPreemptiveExit())
		{
			GuiGlobals.Instance.ShowDayEndMenu(true, true, true);
		}
		else
		{
			GuiGlobals.Instance.SetMode(Constants.MenuButton.None);
			GuiGlobals.Instance.KillShopScene();
			GuiGlobals.Instance.ShowWorldMap();
		}
	}
	
	protected void _CancelExit()
	{
		// An empty, hidden message closes the option dialog before the shop is unpaused.
		GuiGlobals.Instance.ShowSimpleOptionMessage(string.Empty, false, null, null);
		GuiGlobals.Instance.UnpauseShop();
	}
	
	
	/// <summary>
	/// The label names the group the switch would show next: INFO while collections are hidden,
	/// MENU while they are visible.
	/// </summary>
	private void _UpdateLabelSwitch()
	{
		if (!_buttonsCollections.gameObject.activeSelf)
		{
			// Reset Labels
			_labelSwitch.text = @"INFO";
		}
		else
		{
			// Labels
			_labelSwitch.text = @"MENU";
		}
	}
	
	/// <summary>
	/// Flips which group is active; the label is refreshed only through _RefreshMenu, so before the
	/// world starts the text stays unchanged.
	/// </summary>
	protected void _OnSwitchButtonClicked()
	{
		if (!_buttonsCollections.gameObject.activeSelf)
		{
			_buttonsCollections.gameObject.SetActive(true);
			_buttonsTop.gameObject.SetActive(false);
		}
		else
		{
			_buttonsCollections.gameObject.SetActive(false);
			_buttonsTop.gameObject.SetActive(true);
		}
		_RefreshMenu();
	}
	
	/// <summary>
	/// Does nothing until the world has started. It then sets each button's visibility from quest
	/// unlocks and its enabled state from setup mode, and finally updates shop info, the bulk bin
	/// and the switch label.
	/// </summary>
	protected void _RefreshMenu()
	{
		if (!GuiGlobals.Instance.IsWorldStarted())
			return;
		
		_CheckFinishButton();
		
		int tempValue = 0;
		bool tempEnabled = true;
		Constants.UnlockId unlockItem = Constants.UnlockId.None;
		
		foreach (UIButton button in _menuButtons)
		{
			tempEnabled = true;
			// The index is the last character of the GameObject name, so names must end in a
			// single digit; MenuImageButton4 gives 4, crafting.
			tempValue = int.Parse(button.gameObject.name[button.gameObject.name.Length - 1].ToString());
			
			switch (tempValue)
			{
			// Setup-only buttons stay visible once unlocked but are disabled outside setup mode;
			// shopping is the reverse, and cases without a mode check stay enabled.
			case 0: //build
				unlockItem = Constants.UnlockId.None;
				if (!GuiGlobals.Instance.IsSetupMode())
					tempEnabled = false;
				break;
			case 1: //shopping
				unlockItem = Constants.UnlockId.Self_Action;
				if (GuiGlobals.Instance.IsSetupMode())
					tempEnabled = false;
				break;
			case 2: // training
				unlockItem = Constants.UnlockId.Training_Grounds;
				break;
			case 3: // merchant
				unlockItem = Constants.UnlockId.Merchant_Selling;
				break;
			case 4: // crafting
				unlockItem = Constants.UnlockId.Blacksmith_Crafting;
				if (!GuiGlobals.Instance.IsSetupMode())
					tempEnabled = false;
				break;
			case 5: // decorating
				unlockItem = Constants.UnlockId.Decorate_Shops;
				if (!GuiGlobals.Instance.IsSetupMode())
					tempEnabled = false;
				break;
			case 6: // manager
				unlockItem = Constants.UnlockId.Manage_Shops;
				if (!GuiGlobals.Instance.IsSetupMode())
					tempEnabled = false;
				break;
			case 7: // salvage
				unlockItem = Constants.UnlockId.Salvage_Equipment;
				break;
			case 8: // trunk
				unlockItem = Constants.UnlockId.Unlock_Closet;
				break;
			default:
				unlockItem = Constants.UnlockId.None;
				break;
			}
			
			// None means no unlock is needed. Showing a button hides its accent, which must exist
			// as MenuImageButton{n}b under Accent; a locked button is hidden but still gets its
			// enabled flag.
			if (unlockItem == Constants.UnlockId.None
				|| PlayerGlobals.Instance.IsQuestUnlocked(unlockItem))
			{
				button.gameObject.SetActive(true);
				_accentTransform.Find(@"MenuImageButton" + tempValue + @"b").gameObject.SetActive(false);
			}
			else
			{
				button.gameObject.SetActive(false);
			}
			button.isEnabled = tempEnabled;
		}
		
		
		foreach (UIButton button in _collectionButtons)
		{
			tempValue = int.Parse(button.gameObject.name[button.gameObject.name.Length - 1].ToString());
			
			// Any suffix other than 2 to 5 needs no unlock and is always shown.
			switch (tempValue)
			{
			case 2: //Boosts
				unlockItem = Constants.UnlockId.Place_Item;
				break;
			case 3: //Dungeons
				unlockItem = Constants.UnlockId.Sell_1_Item;
				break;
			case 4: // recipes
				unlockItem = Constants.UnlockId.Blacksmith_Crafting;
				break;
			case 5: //Pets
				unlockItem = Constants.UnlockId.Pet_Adoptions;
				break;
				
			default:
				unlockItem = Constants.UnlockId.None;
				break;
			}
			
			if (unlockItem == Constants.UnlockId.None
				|| PlayerGlobals.Instance.IsQuestUnlocked(unlockItem))
			{
				button.gameObject.SetActive(true);
			}
			else
			{
				button.gameObject.SetActive(false);
			}
		}
		
		// The shop info button appears only after the Unlock_Noble_F quest.
		if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Noble_F))
		{
			_buttonShopInfo.gameObject.SetActive(true);
		}
		else
		{
			_buttonShopInfo.gameObject.SetActive(false);
		}
		
		if (PlayerGlobals.Instance.IsBulkBinOn())
		{
			GuiGlobals.Instance.ShowBulkBin(true);
		}
		else
		{
			GuiGlobals.Instance.ShowBulkBin(false);
		}
		
		_UpdateLabelSwitch();
	}
	
	// OPEN CLOSE VIEW /////////////////////////////////
	public void Open()
	{
		_RefreshMenu();
		
		// When Unlock returns true for First_Time_Shop, a debug message is sent and the arrow is
		// placed on menu button 0; otherwise, in setup mode with neither table-upgrade id
		// unlocked, Upgrading_Tables is unlocked.
		if (PlayerGlobals.Instance.Unlock(Constants.UnlockId.First_Time_Shop, null))
		{
			HelperGlobals.Instance.SendMessage(Constants.UnlockId.First_Time_Shop.ToString(), Constants.DebugType.Message);
			_arrow.transform.localPosition = _menuButtons[0].transform.localPosition;
			_arrow.SetActive(true);
		}
		else if (GuiGlobals.Instance.IsSetupMode()
				&& !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Upgrading_Tables)
				&& !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Upgrade_Table))
		{
			PlayerGlobals.Instance.Unlock(Constants.UnlockId.Upgrading_Tables, null);
		}
		
		// _RefreshMenu has already run before the panel is activated; the map button is re-enabled
		// on every open.
		EnableWorldMapButton();
		
		gameObject.SetActive(true);
	}
	
	public void Close()
	{
		// Clears any message overlay, hides the arrow when it exists, then deactivates the panel.
		GuiGlobals.Instance.ShowMessageOverlay(string.Empty, false, null, false);
		if (_arrow != null)
		{
			_arrow.SetActive(false);
		}
		gameObject.SetActive(false);
	}
}
