using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

public class ButtonTownMap : BaseWindow
{
    public GameObject DungeonButton;
    public GameObject CharacterButton;
    public GameObject BagButton;
    public UISprite BagPreviewGrid;

    protected UIButton _purchaseButton;
    protected UIButton _yourShopButton;
    protected UIButton _yourBagButton;
    protected List<UIButton> _dungeonButtons;
    protected Transform _dungeonTransform;
    protected Transform _charTransform;

    protected UILabel _costLabel;
    protected UILabel _yourShopName;

    // new prepare stuff
    protected GameObject _charButton;
    protected BaseWindow _panePrepare;
    protected Transform _paneBelt;
    protected Transform _panePets;
    protected List<ButtonPrepareScreen> _beltItems;
    protected List<ButtonPreparePet> _activePets;
    protected List<ButtonPrepareCompanion> _activeFriends;

    protected UILabel _buffDesc;
    protected UILabel _titleBuff;
    protected UILabel _titleBelt;
    protected UILabel _titlePets;
    protected UILabel _titleFriends;
    protected Transform _paneFriends;

    protected UIButton _addItemButton;
    protected UIButton _finishPrepButton;

    protected UIButton _armor;
    protected UIButton _weapon;
    protected tk2dSprite _armorSprite;
    protected tk2dSprite _weaponSprite;

    protected UIButton _buff;
    protected tk2dSprite _buffSprite;

    protected BaseWindow _paneBag;
    protected UIScrollView _bagScrollview;
    protected UIGrid _bagGrid;
    protected List<UIButton> _buttonBags;
    protected UILabel _bagName;
    protected UILabel _bagDesc;
    protected List<UISprite> _bagPreview;
    protected GameObject _goBag;

    protected Transform _paneInfo;
    protected UILabel _leftInfo;
    protected UILabel _rightInfo;

    protected GameObject _yourBagArrow;
    protected UIButton _btnPurchaseFriend;
    protected BaseWindow _panelChars;

    protected Transform _endlessCountTransform;
    protected UIButton _lessQty;
    protected UIButton _moreQty;
    protected UILabel _lblNumEnem;
    
    private int _currentPetButtonIndex = -1;
    private int _currentFrandButtonIndex = -1;

    private string _currentFrand;
    
    public override void _OnAwake()
    {
        _purchaseButton = base.transform.Find("Purchase").GetComponent<UIButton>();
        EventDelegate.Add(_purchaseButton.onClick, _OnPurchaseClick);
        _costLabel = _purchaseButton.transform.Find("Cost").GetComponent<UILabel>();

        _yourShopButton = base.transform.Find("YourShop").GetComponent<UIButton>();
        EventDelegate.Add(_yourShopButton.onClick, _OnYourShopClick);

        _yourBagButton = base.transform.Find("YourBag").GetComponent<UIButton>();
        _yourBagArrow = _yourBagButton.transform.Find("Arrow").gameObject;
        EventDelegate.Add(_yourBagButton.onClick, _OnYourBagClick);

        _yourShopName = _yourShopButton.transform.Find("Label").GetComponent<UILabel>();

        _dungeonButtons = new List<UIButton>();
        _dungeonTransform = base.transform.Find("DungeonButtons");

        _panelChars = base.transform.Find("Panel_Chars").GetComponent<BaseWindow>();
        _charTransform = base.transform.Find("Panel_Chars/CharButtons");
        _charButton = base.transform.Find("Panel_Chars/BackButton").gameObject;
        EventDelegate.Add(_charButton.GetComponent<UIButton>().onClick, _OnCloseFaces);

        // prepare bits
        var preparePane = base.transform.Find("Panel_Prepare");
        _panePrepare = preparePane.GetComponent<BaseWindow>();
        _finishPrepButton = preparePane.Find("ReadyButton").GetComponent<UIButton>();
        EventDelegate.Add(_finishPrepButton.onClick, () => _OnFinishedPrepareClick());

        _paneBag = base.transform.Find("Panel_Bag").GetComponent<BaseWindow>();
        _bagScrollview = _paneBag.transform.Find("Panel").GetComponent<UIScrollView>();
        _bagGrid = _bagScrollview.transform.Find("Grid").GetComponent<UIGrid>();
        _buttonBags = new List<UIButton>();

        _bagName = _paneBag.transform.Find("Name").GetComponent<UILabel>();
        _bagDesc = _paneBag.transform.Find("Desc").GetComponent<UILabel>();

        _paneBelt = preparePane.Find("Belt");
        _panePets = preparePane.Find("Pets");
        _paneFriends = preparePane.Find("Friends");
        
        _btnPurchaseFriend = preparePane.Find("PurchaseFriend").GetComponent<UIButton>();
        _btnPurchaseFriend.gameObject.SetActive(false);
        EventDelegate.Add(_btnPurchaseFriend.onClick, _PurchaseFriendSlot);

        _addItemButton = preparePane.Find("AddButton").GetComponent<UIButton>();
        EventDelegate.Add(_addItemButton.onClick, _OnAddItemClick);

        _titlePets = preparePane.Find("Accents/TitlePets").GetComponent<UILabel>();
        _titleFriends = preparePane.Find("Accents/TitleFriends").GetComponent<UILabel>();
        _titleBelt = preparePane.Find("Accents/TitleBelt").GetComponent<UILabel>();

        _beltItems = new List<ButtonPrepareScreen>();

        // belts
        for (int i = 0; i < _paneBelt.childCount; i++)
        {
            _beltItems.Insert(_beltItems.Count, _paneBelt.Find("BeltItem" + i).GetComponent<ButtonPrepareScreen>());
            _beltItems[i].SetCallback(_OnBeltCallbackClicked);
        }

        // pets
        _activePets = new List<ButtonPreparePet>();
        for (int i = 0; i < _panePets.childCount; i++)
        {
            _activePets.Insert(_activePets.Count, _panePets.Find("Companion" + i).GetComponent<ButtonPreparePet>());
            _activePets[i].SetAddCallback(_OnPetCallbackClicked);
            _activePets[i].SetRemoveCallback(_OnPetRemoveClicked);

         }

        // friends
        _activeFriends = new List<ButtonPrepareCompanion>();

        // buffs
        _armor = preparePane.Find("Buffs/Armor").GetComponent<UIButton>();
        _armorSprite = _armor.transform.Find("Sprite").GetComponent<tk2dSprite>();
        EventDelegate.Add(_armor.onClick, _OnArmorClicked);

        _weapon = preparePane.Find("Buffs/Weapon").GetComponent<UIButton>();
        _weaponSprite = _weapon.transform.Find("Sprite").GetComponent<tk2dSprite>();
        EventDelegate.Add(_weapon.onClick, _OnWeaponClicked);

        _buff = preparePane.Find("Buffs/Buff").GetComponent<UIButton>();
        EventDelegate.Add(_buff.onClick, _OnBuffClicked);
        _buffDesc = preparePane.Find("Buffs/Desc").GetComponent<UILabel>();
        _buffSprite = _buff.transform.Find("Sprite").GetComponent<tk2dSprite>();

        // bags

        _goBag = _paneBag.transform.Find("Accents/BagPreviewBG/BagPreview").gameObject;
        _bagPreview = new List<UISprite>();

        _paneInfo = base.transform.Find("InfoPane");
        _leftInfo = _paneInfo.Find("InfoLeft").GetComponent<UILabel>();
        _rightInfo = _paneInfo.Find("InfoRight").GetComponent<UILabel>();

        // enemy count

        _endlessCountTransform = base.transform.Find("InfoTime");
        _lessQty = _endlessCountTransform.Find("LessArrow").GetComponent<UIButton>();
        _moreQty = _endlessCountTransform.Find("MoreArrow").GetComponent<UIButton>();
        EventDelegate.Add(_moreQty.onClick, _OnIncreaseQty);
        EventDelegate.Add(_lessQty.onClick, _OnDecreaseQty);
        _lblNumEnem = _endlessCountTransform.Find("Count/Label").GetComponent<UILabel>();
    }

    public void ClosePrepare()
    {
        this.gameObject.SetActive(false);
    }

    private void _RefreshFriendPane()
    {
        _activeFriends.Clear();
        for (int i = 0; i < _paneFriends.childCount; i++)
        {
            _activeFriends.Insert(_activeFriends.Count, _paneFriends.Find("Companion" + i).GetComponent<ButtonPrepareCompanion>());

            // Slots past the unlocked count are hidden. The purchase button here is later
            // overridden by the check after the loop.
            if (i < PlayerGlobals.Instance.GetUnlockedFriendCount())
            {
                if (i < PlayerGlobals.Instance.GetActiveCompanions().Count)
                {
                    var id = PlayerGlobals.Instance.GetActiveCompanions()[i];
                    var charData = DataGlobals.Instance.GetCharacterDataById(id);

                    _activeFriends[i].SetText(id, charData.name, "Health", "Skill: " + Constants.GetHeroClassSkillNameOnly(charData.hero_class), true);
                }
                else
                {
                    _activeFriends[i].SetText(i.ToString(), string.Empty, "Health2", "SELECT COMPANION", false);
                }

                _activeFriends[i].SetAddCallback(_OnFriendCallbackClicked);
                _activeFriends[i].SetRemoveCallback(_OnFriendRemoveClicked);
                _activeFriends[i].gameObject.SetActive(true);
                if(PlayerGlobals.Instance.GetUnlockedFriendCount() == 3)
                {
                    _btnPurchaseFriend.gameObject.SetActive(false);
                }
                else
                {
                    _btnPurchaseFriend.transform.Find("Desc").GetComponent<UILabel>().text = string.Format("[B8FFC1]{0:n0}[-] Gold", PlayerGlobals.Instance.GetFriendSlotCost());
                    _btnPurchaseFriend.gameObject.SetActive(true);
                }
            }
            else
            {
                _activeFriends[i].gameObject.SetActive(false);
                _btnPurchaseFriend.gameObject.SetActive(false);
            }
        }

        // This final check decides the purchase button: hidden at 3 or more slots, otherwise shown
        // only after the cave unlock.
        if (PlayerGlobals.Instance.GetUnlockedFriendCount() >= 3)
        {
            _btnPurchaseFriend.gameObject.SetActive(false);
        }
        else
        {
            if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_cave))
            {
                _btnPurchaseFriend.transform.Find("Desc").GetComponent<UILabel>().text = string.Format("[B8FFC1]{0:n0}[-] Gold", PlayerGlobals.Instance.GetFriendSlotCost());
                _btnPurchaseFriend.gameObject.SetActive(true);
            }
        }
    }

    private void _PurchaseFriendSlot()
    {
        // Three is the slot cap; at the cap the button is disabled rather than hidden.
        if (PlayerGlobals.Instance.GetUnlockedFriendCount() >= 3)
        {
            _btnPurchaseFriend.isEnabled = false;
            return;
        }

        if (PlayerGlobals.Instance.HasEnoughGold(PlayerGlobals.Instance.GetFriendSlotCost()))
        {
            GuiGlobals.Instance.ShowSimpleOptionMessage(string.Format("Are you sure you want to purchase Slot for [B8FFC1]{0:n0}[-] Gold?", PlayerGlobals.Instance.GetFriendSlotCost()), true, _PurchaseSlot, _DontPurchaseSlot);
        }
        else
        {
            GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(", true, null, null);
        }
    }

    void _PurchaseSlot()
    {
        // Hides the confirm dialog before charging, so it closes whether or not the purchase goes
        // through.
        GuiGlobals.Instance.ShowSimpleOptionMessage(string.Empty, false, null, null);
        if (PlayerGlobals.Instance.SubtractGold(PlayerGlobals.Instance.GetFriendSlotCost(), false))
        {
            PlayerGlobals.Instance.IncreaseFriendSlot();
            _RefreshFriendPane();
        }
    }

    void _DontPurchaseSlot()
    {
        GuiGlobals.Instance.ShowSimpleOptionMessage(string.Empty, false, null, null);
    }

    void ShowInfoPane(bool b = true) {
        _paneInfo.gameObject.SetActive(b);
    }

    void _OnBeltCallbackClicked(string id) {
        PlayerGlobals.Instance.ReturnItemBrought(id);
    }

    void _OnPetCallbackClicked(ButtonPreparePet script) {
        _currentPetButtonIndex = _activePets.IndexOf(script);

        // clicked
        GuiGlobals.Instance.ShowCollectionsMenu(Constants.CollectionButton.Pets);
    }

    void _OnPetRemoveClicked(ButtonPreparePet script) {
        if (script.GetId() == null) {
            return;
        }
        PlayerGlobals.Instance.StopPet(script.GetId());
        script.SetText(null, "No Companion Selected", "qmark00", string.Empty);
        _currentPetButtonIndex = -1;
    }

    void _OnFriendCallbackClicked(ButtonPrepareCompanion script) {
        _currentFrandButtonIndex = _activeFriends.IndexOf(script);

        // The previous id is kept only when it is a real unlocked class; empty slots carry an
        // index string as their id.
        if (PlayerGlobals.Instance.GetUnlockedClasses().Contains(script.GetId())) {
            _currentFrand = script.GetId();
        }
        else {
            _currentFrand = null;
        }

        _ShowFaces(Constants.FaceMode.Level);
    }

    void _OnCloseFaces() {
        _panelChars.Close();
    }

    void _OnFriendRemoveClicked(ButtonPrepareCompanion script) {
        if (script.GetId() == null) {
            return;
        }
        PlayerGlobals.Instance.RemoveActiveCompanion(script.GetId());
        // The emptied slot gets its index as the id, matching the empty-slot text set in
        // _RefreshFriendPane.
        script.SetText(_currentFrandButtonIndex.ToString(), string.Empty, "Health2", "SELECT COMPANION", false);
        _currentFrandButtonIndex = -1;
    }

    public void AddCompanion(string id) {
        // The index comes from the pet-button click and must fall between 0 and 3.
        if (_currentPetButtonIndex >= 0 && _currentPetButtonIndex < 4) {
            var petData = DataGlobals.Instance.GetPetDataById(id);
            if (petData != null) {
                _activePets[_currentPetButtonIndex].SetText(id, petData.name, petData.category, string.Format("Pet Power: {0}", petData.power));

                PlayerGlobals.Instance.UsePet(id);
            }
        }
    }

    public void AddFriend(string id) {
        GuiGlobals.Instance.ForceHide2DTooltip();
        if (_currentFrandButtonIndex >= 0 && _currentFrandButtonIndex < 4) {
            var charData = DataGlobals.Instance.GetCharacterDataById(id);
            
            if (charData != null) {
                _activeFriends[_currentFrandButtonIndex].SetText(id, charData.name, Constants.GetHeroClassString(charData.hero_class), 
                    string.Format("Skill: {0}", Constants.GetHeroClassSkillName(charData.hero_class)), true);

                // The previous friend id is passed along so the stored companion at this slot can
                // be swapped.
                PlayerGlobals.Instance.AddActiveCompanion(id, _currentFrand, _currentFrandButtonIndex);
            }
        }
    }

    void _OnAddItemClick() {
        // ADD ITEM MODE
        if (PlayerGlobals.Instance.GetBeltSize() > PlayerGlobals.Instance.GetItemsBrought().Count) {
			GuiGlobals.Instance.ShowConsumablesMenu(Constants.SellablesCategory.Other, Constants.SpecialCategory.None, -1);
        }
    }

    void _ResetBelt() {
        var max = PlayerGlobals.Instance.GetBeltSize();
        var itemsBrought = PlayerGlobals.Instance.GetItemsBrought();
        // Items are removed from the end until the belt fits its current size; nothing happens
        // when it already fits.
        while (itemsBrought.Count > max) {
            PlayerGlobals.Instance.ReturnItemBrought(itemsBrought.Count - 1);
        }
        UpdatePrepareBeltText();
    }

    void _ResetPets() {
        PlayerGlobals.Instance.StopPets();
        foreach (var petButton in _activePets) {
            petButton.SetText(null, "No Companion Selected", "qmark00", string.Empty);
        }
        _currentPetButtonIndex = -1;
    }

    void _ResetPrepareScreen() {
        // reset all belts
        PlayerGlobals.Instance.ResetDungeonItem();
        _ResetBelt();

        // reset all pets
        _ResetPets();

        _charTransform.parent.Find("Sprite").gameObject.SetActive(false);
        _yourBagArrow.SetActive(false);
    }

    public void UpdatePrepareBuffText() {
        var dungeonItemId = PlayerGlobals.Instance.GetDungeonItem();
        
        // Reset buffs
                _buffSprite.SetSprite(_buffSprite.GetSpriteIdByName("qmark00"));
                _buffSprite.gameObject.SetActive(false);
				_buffDesc.text = string.Empty;

		EquipmentData equipData;
		ConsumePower consumeData;

        // Assumes the stored dungeon item and its consume type both exist in the data; a missing
        // entry would leave equipData null.
        if (dungeonItemId != null) {
			equipData = DataGlobals.Instance.GetEquipmentById(dungeonItemId);
			consumeData = DataGlobals.Instance.GetConsumePowerById(equipData.consume_type);

			_buffDesc.text += string.Format("[ffcc00]Buff Bonus:[-] {0}\n", consumeData.desc);
            _buffSprite.SetSprite(_buffSprite.GetSpriteIdByName(equipData.sprite));
            _buffSprite.gameObject.SetActive(true);
            
        }

        if (PlayerGlobals.Instance.GetSelfWeapon() != null) {
			equipData = DataGlobals.Instance.GetEquipmentById(PlayerGlobals.Instance.GetSelfWeapon());
			
			_weaponSprite.SetSprite(equipData.sprite);
			_weaponSprite.gameObject.SetActive(true);
			
            _buffDesc.text += string.Format("[ffcc00]Weapon Bonus[-] ");
            foreach(KeyValuePair<string, int> pair in equipData.GetAugments()) {
                _buffDesc.text += string.Format("{0}:{1} ", pair.Key , pair.Value);
            }
            _buffDesc.text += "\n";
        } else {
				_weaponSprite.SetSprite("qmark00");
				_weaponSprite.gameObject.SetActive(false);
        }
        
				if(PlayerGlobals.Instance.GetSelfArmor() != null) {
					equipData = DataGlobals.Instance.GetEquipmentById(PlayerGlobals.Instance.GetSelfArmor());
					
					_armorSprite.SetSprite(equipData.sprite);
					_armorSprite.gameObject.SetActive(true);
					
                     _buffDesc.text += string.Format("[ffcc00]Armor Bonus[-] ");
            foreach(KeyValuePair<string, int> pair in equipData.GetAugments()) {
                _buffDesc.text += string.Format("{0}:{1} ", pair.Key , pair.Value);
            }
				} else {
					_armorSprite.SetSprite("qmark00");
					_armorSprite.gameObject.SetActive(false);
				}
					
	}

    public void UpdatePrepareBeltText() {
        EquipmentData equipData;
        var itemList = PlayerGlobals.Instance.GetItemsBrought();
        // list items in belt
        int itemCount = 0;
        // Belt buttons past the number of brought items are hidden; brought items beyond the
        // button count are not shown.
        foreach (ButtonPrepareScreen script in _beltItems) {
            if (itemCount < itemList.Count) {
                equipData = DataGlobals.Instance.GetEquipmentById(itemList[itemCount]);
                _beltItems[itemCount].SetText(itemList[itemCount], equipData.name, equipData.sprite, equipData.desc);
				_beltItems[itemCount].gameObject.SetActive(true);
            }   else {
				_beltItems[itemCount].gameObject.SetActive(false);
			}
            itemCount++;
        }

        //update text
        var currSize = PlayerGlobals.Instance.GetBeltSize();
        _titleBelt.text = string.Format("[FF8300]BELT[-] {0}/{1}", itemList.Count, currSize);

		// A belt size of zero also disables adding items.
		if (itemList.Count >= currSize || currSize == 0) {
			_addItemButton.isEnabled = false;
		} else {
			_addItemButton.isEnabled = true;
		}
    }

    public string GetShopName() {
        return _yourShopName.text;
    }

    void _OnDecreaseQty() {
        var count = 5;
        // If the label does not parse, TryParse sets count to 0, so the count becomes 1 and the
        // less button is disabled; the starting value of 5 is always overwritten.
        if(int.TryParse(_lblNumEnem.text, out count)) {
            // The count never drops below 1; at the floor the less arrow is disabled, and any step
            // down re-enables the more arrow.
            if(count - 1 < 1) {
                count = 1;
				_lessQty.isEnabled = false;
            } else {
                count--;
                _moreQty.isEnabled = true;
            }
        }
        PlayerGlobals.Instance.SetCurrentEnemyCount(count);
        _lblNumEnem.text = count.ToString();
        var cost = _CalculateDungeonCost(count);
        _RefreshDungeonCost(cost);
    }

    void _OnIncreaseQty() {
        var count = 5;
        if(int.TryParse(_lblNumEnem.text, out count)) {
            // The count never rises above 50; at the ceiling the more arrow is disabled, and any
            // step up re-enables the less arrow.
            if(count + 1 > 50) {
                count = 50;
				_moreQty.isEnabled = false;
            } else {
                count++;
                _lessQty.isEnabled = true;
            }
        }
        PlayerGlobals.Instance.SetCurrentEnemyCount(count);
        _lblNumEnem.text = count.ToString();
        var cost = _CalculateDungeonCost(count);
        _RefreshDungeonCost(cost);
    }

    int _GetDungeonCost() {
        var count = 50;
        // If the label does not parse as a number, the cost falls back to the 50-enemy price of
        // 5,500.
        if(int.TryParse(_lblNumEnem.text, out count)) {
            return _CalculateDungeonCost(count);
        }
        return _CalculateDungeonCost(50);
    }

    int _CalculateDungeonCost(int nEnemies) {
        // Cost grows by 100 per enemy over a base of 500: 1 enemy gives 600, 5 give 1,000, 50 give
        // 5,500.
        return Mathf.RoundToInt(500f + nEnemies * 1000f / 10f);
    }

    protected void _RefreshDungeonCost(int nCost) {
        // The cost label is only rewritten when exactly one dungeon button exists; with zero or
        // several buttons the displayed costs stay unchanged.
        if (_dungeonTransform.childCount == 1) {
            var t = _dungeonTransform.GetChild(0).Find("Cost");
            var lbl = t.GetComponent<UILabel>();
            lbl.text = string.Format("{0:n0}", nCost);
        }
    }
    
    public override void _OnOpen()
    {
        var currWorldData = DataGlobals.Instance.GetCurrentWorldData();

        _ResetPrepareScreen();

        if (currWorldData.category == "shop") {

            _endlessCountTransform.gameObject.SetActive(false);
            _yourBagButton.gameObject.SetActive(false);
            var todaysEvent = GuiGlobals.Instance.GetTodaysEvent();
            // During an ending event outside normal mode, both the shop and purchase buttons are
            // hidden.
            if (todaysEvent != null && todaysEvent.EventType == Constants.EventCategory.Ending && PlayerGlobals.Instance.GetGameMode() != Constants.GameMode.Normal)
            {
                _yourShopButton.gameObject.SetActive(false);
                _purchaseButton.gameObject.SetActive(false);
            }
            // previously was an unlockable shop
            else if (PlayerGlobals.Instance.IsQuestUnlocked(currWorldData.shop_unlock)) 
            {
                var userWorldName = PlayerGlobals.Instance.GetWorldName();
                // A stored world name always takes priority. The fallback is only written when the
                // label is also empty, and a warning is logged.
                if(userWorldName != null && userWorldName != string.Empty) {
                    _yourShopName.text = userWorldName;
                } else if(_yourShopName.text == null || _yourShopName.text == string.Empty) {
                    HelperGlobals.Instance.SendMessage("Shop name is null", Constants.DebugType.Warning);
                    _yourShopName.text = string.Format("{0}'s Shop", PlayerGlobals.Instance.GetPlayerName());
                }
                _yourShopButton.gameObject.SetActive(true);
                _purchaseButton.gameObject.SetActive(false);

            }
            else 
            {
                _yourShopButton.gameObject.SetActive(false);
                _purchaseButton.gameObject.SetActive(true);
                _costLabel.text = string.Format("{0:n0}", PlayerGlobals.Instance.GetUpdatedStorefrontCost(currWorldData.GetCost()));
            }
        } else if (currWorldData.category == "dungeon" || currWorldData.category == "cave") {

            _yourShopButton.gameObject.SetActive(false);
            _purchaseButton.gameObject.SetActive(false);
            _endlessCountTransform.gameObject.SetActive(false);
            if(PlayerGlobals.Instance.GetOwnedBags().Count > 1) {
                _yourBagButton.gameObject.SetActive(true);
                _UpdateBagText();
            }

            // Old dungeon buttons are destroyed first so reopening does not stack duplicates.
            HelperGlobals.Instance.DestroyAllChildren(_dungeonTransform);

            foreach (var dungeonId in currWorldData.GetDungeons())
            {
                var dungeonData = DataGlobals.Instance.GetDungeonDataById(dungeonId);

                if (PlayerGlobals.Instance.IsQuestUnlocked(dungeonData.unlock))
                {
                    // Each cave dungeon is hidden once its matching crystal has been obtained.
                    if (dungeonId == "cave_dungeon" && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.obtain_crystal_1)) continue;
                    if (dungeonId == "cave_dungeon00" && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.obtain_crystal_2)) continue;
                    if (dungeonId == "cave_dungeon01" && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.obtain_crystal_3)) continue;
                    if (dungeonId == "cave_dungeon02" && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.obtain_crystal_4)) continue;

                    var dungeonButton = NGUITools.AddChild(_dungeonTransform.gameObject, DungeonButton);
                    dungeonButton.name = dungeonId;

                    var lblCost = dungeonButton.transform.Find("Cost").GetComponent<UILabel>();
                    var lblTitle = dungeonButton.transform.Find("Label").GetComponent<UILabel>();
                    lblCost.text = dungeonData.GetCost() > 0 ? string.Format("{0:n0}", PlayerGlobals.Instance.GetUpdatedDungeonCost(dungeonData.GetCost())) : "FREE ENTRY";
                    lblTitle.text = dungeonData.name;

                    HoverScript hs = dungeonButton.GetComponent<HoverScript>();
                    hs.SetHoverCallbacks(dungeonButton.name, _OnHoverDungeonButton, _OnHoverOutDungeonButton);

                    var danger = dungeonButton.transform.Find("Circles");

                    // Player strength adds stat bonuses to gear attack and defense. The dungeon
                    // level is scaled by 2.8 and rounded; for example, level 5 gives 14.
                    var strength = PlayerGlobals.Instance.GetStrBonus() + PlayerGlobals.Instance.GetDefBonus() + PlayerGlobals.Instance.GetSelfWeaponAttack() + PlayerGlobals.Instance.GetSelfArmorDefense();
                    var level = Mathf.RoundToInt(dungeonData.Level * 2.8f);

                    // Danger 1 (green) when strength beats the scaled level or the level is 0.
                    // Danger 3 (red) when strength is more than 2 below it. Anything else is
                    // danger 2 (yellow). With level 14, strength 15 is green, 11 is red, and 12 to
                    // 14 are yellow.
                    if (strength > level ||  level == 0) {
                        strength = 1;
                    } else if (strength < level - 2) {
                        strength = 3;
                    } else {
                        strength = 2;
                    }

                    // The child circles must be named "1" to "3". The first N circles take the
                    // danger color and the rest are set white.
                    for (int i = 1; i <= 3; i++) {
                        GameObject circle = danger.Find(i.ToString()).gameObject;
                        if (strength == 1 && i <= strength) {
                            circle.GetComponent<UISprite>().color = Color.green;
                        } else if (strength == 2 && i <= strength) {
                            circle.GetComponent<UISprite>().color = Color.yellow;
                        } else if (strength == 3 && i <= strength) {
                            circle.GetComponent<UISprite>().color = Color.red;
                        } else {
                            circle.GetComponent<UISprite>().color = Color.white;
                        }
                        circle.gameObject.SetActive(true);
                    }

                    var callback = new EventDelegate(this, "_OnDungeonClick");
                    callback.parameters[0].value = dungeonId;
                    // The danger rating is passed to the click handler, which awards four times it
                    // in exploration points when the prepare pane is skipped and the entry is paid.
                    callback.parameters[1].value = strength;
                    dungeonButton.GetComponent<UIButton>().onClick.Add(callback);
                }
                // Runs once for every dungeon in the world, including locked ones, so the friend
                // pane is rebuilt even when no button gets added.
                _RefreshFriendPane();
            }

            _dungeonTransform.GetComponent<UIGrid>().repositionNow = true;
            if (currWorldData.category == "cave") {
                if(!PlayerGlobals.Instance.HasSeenTutorial("unlock_companions")){
                    GuiGlobals.Instance.ShowMessageOverlay("This cave looks scary..really scary. You might need friends with Affinity Points to help you out with this one...", true, null, true);
                    PlayerGlobals.Instance.CompleteTutorial("unlock_companions");
                }
                PlayerGlobals.Instance.CompleteTutorial("unlock_companions_no_tutorial");
            }

        } else if (currWorldData.category == "park") {

            _endlessCountTransform.gameObject.SetActive(false);

            if (PlayerGlobals.Instance.IsQuestUnlocked(currWorldData.shop_unlock)) {
                if(!PlayerGlobals.Instance.HasSeenTutorial("park00") && GuiGlobals.Instance.IsTutorialOn() ) {
                    GuiGlobals.Instance.ShowMessageOverlay("The Common Park is now accessible. Click on the icon and choose someone to raise their Affinity Points (which can lead to future interactions) or possibly get a random reward!" , true, null, false);
                    PlayerGlobals.Instance.CompleteTutorial("park00");
                }
            }

            // Park story checks run in order and only the first matching one fires. Each branch
            // sets the cutscene companion before the transition, so the cutscene knows whom to
            // show.
            if(!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_crystal_info) && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_King)) {
                PlayerGlobals.Instance.ResetCompanionId("king00");
                GuiGlobals.Instance.ShowTransition(_ShowCutscene);
            } else if (!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.finish_kings_quest) && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.obtain_crystal_4) ) {
                HelperGlobals.Instance.SetSteamAchievement("DRAGONSLAYER");
                PlayerGlobals.Instance.ResetCompanionId("king00");
                GuiGlobals.Instance.ShowTransition(_ShowCutscene);
            } else if (!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_spaceship_info) &&
                !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.affinity_crystal_info) &&
                PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Queen)) {
                PlayerGlobals.Instance.ResetCompanionId("queen00");
                GuiGlobals.Instance.ShowTransition(_ShowCutscene);
            } else if (!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.finish_queens_quest) && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.affinity_crystal_info)
                && PlayerGlobals.Instance.GetStoredItemQuantity("affinity_crystal00") >= 10) {
                PlayerGlobals.Instance.ResetCompanionId("queen00");
                GuiGlobals.Instance.ShowTransition(_ShowCredits);
            }

            _yourShopButton.gameObject.SetActive(false);
            _purchaseButton.gameObject.SetActive(false);
            _yourBagButton.gameObject.SetActive(false);

            // When a king or queen cutscene is pending, the affinity faces are not built, though
            // the panel still opens.
            if (PlayerGlobals.Instance.GetCutsceneCompanionId() != "king00" && PlayerGlobals.Instance.GetCutsceneCompanionId() != "queen00")
            {
                _ShowFaces(Constants.FaceMode.Affinity);
            }
            _panelChars.Open();
        }

        ShowInfoPane(false);

        base._OnOpen();
    }

    void _ShowFaces(Constants.FaceMode mode) {
        var friendMode = mode == Constants.FaceMode.Level;
        HelperGlobals.Instance.DestroyAllChildren(_charTransform);

        if (friendMode) {
            _charTransform.parent.Find("Sprite").gameObject.SetActive(true);
        } else {
            _charTransform.parent.Find("Sprite").gameObject.SetActive(false);
        }

        foreach (var unlockedClass in PlayerGlobals.Instance.GetUnlockedClasses()) {

            var charData = DataGlobals.Instance.GetCharacterDataById(unlockedClass);
            // Faces are only shown when the character has affinity data for level 15 and its quest
            // is unlocked.
            var affinityData = DataGlobals.Instance.GetAffinityData(charData.hero_class, 15, true);

            if (friendMode) {
                _charButton.SetActive(true);
            }
            else {
                _charButton.SetActive(false);
            }

            if (affinityData != null && PlayerGlobals.Instance.IsQuestUnlocked(affinityData.QuestId)) {

                if (friendMode) {
                    // In companion-pick mode, characters with under 2.5 affinity, the listed
                    // townsfolk, and already active companions are left out.
                    if (PlayerGlobals.Instance.GetAffinityPoints(unlockedClass) < 2.5f) continue;
                    if (unlockedClass == "merchant00" || unlockedClass == "blacksmith00" || unlockedClass == "noble00" || unlockedClass == "noble01"
                       || unlockedClass == "crier00" || unlockedClass == "pollster00" || unlockedClass == "plebian00" || unlockedClass == "plebian01"
                       || unlockedClass == "king00" || unlockedClass == "queen00") continue;
                    if (PlayerGlobals.Instance.GetActiveCompanions().Contains(unlockedClass)) continue;
                }

                // The merchant and blacksmith never appear in either mode.
                if(unlockedClass == "merchant00" || unlockedClass == "blacksmith00") {
                    continue;
                }

                GameObject curChar = NGUITools.AddChild(_charTransform.gameObject, CharacterButton);
                curChar.name = unlockedClass;
                curChar.transform.Find("Graphic").GetComponent<UISprite>().spriteName = charData.face_sprite;
                curChar.transform.Find("Amount").GetComponent<UILabel>().text = string.Format("Aff: [B8FFC1]{0}[-]\n\n\n    Lvl:[FFD035]{1}[-]", PlayerGlobals.Instance.GetAffinityPoints(unlockedClass), PlayerGlobals.Instance.GetCompanionLevel(unlockedClass));

                if (PlayerGlobals.Instance.GetAffinityPoints(unlockedClass) >= 10.0f) {
                    curChar.transform.Find("Aff").gameObject.SetActive(true);
                }
                else {
                    curChar.transform.Find("Aff").gameObject.SetActive(false);
                }

                if (PlayerGlobals.Instance.GetCompanionLevel(unlockedClass) >= 10) {
                    curChar.transform.Find("Lvl").gameObject.SetActive(true);
                }
                else {
                    curChar.transform.Find("Lvl").gameObject.SetActive(false);
                }


                HoverScript hs = curChar.GetComponent<HoverScript>();
                hs.SetHoverCallbacks(charData.name, _OnHoverParkButton, _OnHoverOutParkButton);
                if (friendMode) {
                    var callback = new EventDelegate(this, "_OnFriendClick");
                    callback.parameters[0].value = unlockedClass;
                    curChar.GetComponent<UIButton>().onClick.Add(callback);
                }
                else {
                    var callback = new EventDelegate(this, "_OnParkClick");
                    callback.parameters[0].value = unlockedClass;
                    curChar.GetComponent<UIButton>().onClick.Add(callback);
                }
            }
        }

        _charTransform.parent.gameObject.SetActive(true);
        _panelChars.Open();
        _charTransform.GetComponent<UITable>().repositionNow = true;
    }

    void _DisableAllFaceButtons(bool enable = false) {
        foreach (Transform t in _charTransform) {
            if (t.GetComponent<UIButton>() != null) {
                t.GetComponent<UIButton>().isEnabled = enable;
            }
        }
    }

    void _OnFriendClick(string id) {
        // Face buttons are disabled while a choice is handled; paths that do not leave the screen
        // enable them again.
        _DisableAllFaceButtons(false);

        if (PlayerGlobals.Instance.GetUnlockedClasses().Contains(id)) {

            PlayerGlobals.Instance.AddActiveCompanion(id, _currentFrand, _currentFrandButtonIndex);
        }

        GuiGlobals.Instance.ForceHide2DTooltip();

        _charTransform.parent.gameObject.SetActive(false);
        _RefreshFriendPane();
    }
    void _OnParkClick(string id) {
        _DisableAllFaceButtons(false);
        GuiGlobals.Instance.ShowMessageOverlay(string.Empty, false, null, false);
        // The weekday comes from the game day of the month modulo 7, passed to the day-name
        // lookup; it is not a calendar weekday.
        Int32 pickDay = PlayerGlobals.Instance.GetGameTime().Day % 7;

		// While the crystal story is active, companions with at least 2 affinity always visit, and
		// weekends also let lower affinity through.
		if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_crystal_info) && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_crystal_1)) {
			if(PlayerGlobals.Instance.GetAffinityPoints(id) >= 2.0f) {
				PlayerGlobals.Instance.ResetCompanionId(id);
				GuiGlobals.Instance.ShowTransition(_ShowCutscene);
            } else if(Constants.GetDayName(pickDay) != "Sat" && Constants.GetDayName(pickDay) != "Sun"){
			GuiGlobals.Instance.ShowSimpleMessage("They don't feel like coming over right now..perhaps try someone with higher affinity?",true, null, null);
                _DisableAllFaceButtons(true);
            } else {
				PlayerGlobals.Instance.ResetCompanionId(id);
				GuiGlobals.Instance.ShowTransition(_ShowCutscene);
			}
		} else if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_spaceship_info) && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.affinity_crystal_info)) {
			if(PlayerGlobals.Instance.GetAffinityPoints(id) >= 6.0f) {
				PlayerGlobals.Instance.ResetCompanionId(id);
				GuiGlobals.Instance.ShowTransition(_ShowCutscene);
			} else if(Constants.GetDayName(pickDay) != "Sat" && Constants.GetDayName(pickDay) != "Sun") {
			GuiGlobals.Instance.ShowSimpleMessage("They don't feel like coming over right now..perhaps try someone with higher affinity?",true, null, null);
                _DisableAllFaceButtons(true);
			} else {
				PlayerGlobals.Instance.ResetCompanionId(id);
				GuiGlobals.Instance.ShowTransition(_ShowCutscene);
			}
		} else if (Constants.GetDayName(pickDay) != "Sat" && Constants.GetDayName(pickDay) != "Sun" && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_cave)) {
            GuiGlobals.Instance.ShowSimpleMessage("The park is closed, please visit on Saturday or Sunday", true, null, null);
            _DisableAllFaceButtons(true);
        }
        else if (Constants.GetDayName(pickDay) != "Sat" && Constants.GetDayName(pickDay) != "Sun" && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_cave)) {
            if (PlayerGlobals.Instance.GetCompanionLevel(id) >= 10) {
                GuiGlobals.Instance.ShowSimpleMessage(string.Format("{0} is at Max Level!", DataGlobals.Instance.GetCharacterDataById(id).name), true, null, null);
                _DisableAllFaceButtons(true);
            } else {
                // The companion id is stored before the prompt so that _OnYesTrain can price and
                // run the training for it.
                PlayerGlobals.Instance.ResetCompanionId(id);
                GuiGlobals.Instance.ShowSimpleOptionMessage(string.Format("Do you want to train with [FFD035]{0}[-] today?\nIt will cost you [B8FFC1]{1:n0}[-] Gold",
                    DataGlobals.Instance.GetCharacterDataById(id).name, PlayerGlobals.Instance.GetCompanionTrainingCost(id)), true, _OnYesTrain, _OnNoTrain);
            }
        }
		else if(PlayerGlobals.Instance.GetDaysSinceLastPoint() <= 0) {
			GuiGlobals.Instance.ShowSimpleMessage("You just visited recently, try again next weekend", true, null, null);
            _DisableAllFaceButtons(true);
		} else {
			PlayerGlobals.Instance.ResetCompanionId(id);
			GuiGlobals.Instance.ShowTransition(_ShowCutscene);
		}

        Debug.Log(id);
    }
    void _OnYesTrain() {
        GuiGlobals.Instance.ShowSimpleOptionMessage(string.Empty, false, null, null);
        // The training cost is read again from the stored companion id. If gold runs short, the
        // face buttons stay disabled.
        if (PlayerGlobals.Instance.SubtractGold(PlayerGlobals.Instance.GetCompanionTrainingCost(PlayerGlobals.Instance.GetCutsceneCompanionId()), false)) {
            GuiGlobals.Instance.ShowTransition(_ShowCutscene);
        } else {
            GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(", true, null, null);
        }
    }
    void _OnNoTrain() {
        _DisableAllFaceButtons(true);
        // Clears the stored companion so a declined training does not carry into a later cutscene.
        PlayerGlobals.Instance.ResetCompanionId(null);
        GuiGlobals.Instance.ShowSimpleOptionMessage(string.Empty, false, null, null);
        
    }

    void _ShowCutscene() {
        GuiGlobals.Instance.ForceHide2DTooltip();
        SceneManager.LoadScene("Cutscene", LoadSceneMode.Single);
        GuiGlobals.Instance.HideTopPanel();
        GuiGlobals.Instance.HideUIForPuzzle();
        GuiGlobals.Instance.HideWorldMap();
    }

    void _OnHoverParkButton(string name) {
        GuiGlobals.Instance.Show2DTooltip("Go with " + name, HelperGlobals.Instance.GetExtraCameraWorldPos());
    }

    void _OnHoverOutParkButton(string name) {
        GuiGlobals.Instance.ForceHide2DTooltip();
    }

    void _OnHoverDungeonButton(string id) {
        var data = DataGlobals.Instance.GetDungeonDataById(id);
        if(data == null) {
            return;
        }
        _leftInfo.text = string.Format("{0}", HelperGlobals.Instance.GetDungeonItemInfoString(data, false));

        _rightInfo.text = string.Format("{0}", HelperGlobals.Instance.GetDungeonEnemyInfoString(data));

        ShowInfoPane(true);
    }
    void _ShowCredits() {
        GuiGlobals.Instance.ForceHide2DTooltip();
        SceneManager.LoadScene("Credits", LoadSceneMode.Single);
        GuiGlobals.Instance.HideTopPanel();
        GuiGlobals.Instance.HideUIForPuzzle();
        GuiGlobals.Instance.HideWorldMap();
    }
    void _OnHoverOutDungeonButton(string id) {
        _leftInfo.text = string.Empty;
        _rightInfo.text = string.Empty;
        ShowInfoPane(false);
    }

    public override void _OnClose()
    {
        HelperGlobals.Instance.DestroyAllChildren(_dungeonTransform);
        HelperGlobals.Instance.DestroyAllChildren(_charTransform);

        GuiGlobals.Instance.SetMode(Constants.MenuButton.None);

        // Leaving the map stops any world that is running, so it does not keep going behind the
        // other screens.
        if (GuiGlobals.Instance.IsWorldStarted()) {
            GuiGlobals.Instance.StopWorld(false, true);
        }

        _panePrepare.Close();
        _panelChars.Close();

        base._OnClose();
    }

    public override void _OnBack()
    {
        GuiGlobals.Instance.ShowMessageOverlay(string.Empty, false, null, false);
        base._OnBack();
    }

    IEnumerator _OnLevelWasLoaded(int level)
    {
        // Waits one frame after LoadScene, since the new scene is not ready until the next frame.
        yield return null;
        // waits for level to load, then fires below code
        switch (level)
        {
            case 2: // shop
                Close();
                // Falls back to "<player>'s Shop" when the label is empty.
                if( _yourShopName.text == null || _yourShopName.text == string.Empty ) {
                    GuiGlobals.Instance.StartShop(string.Format("{0}'s Shop",PlayerGlobals.Instance.GetPlayerName()), true);
                }else {
                    GuiGlobals.Instance.StartShop(_yourShopName.text, true);
                }
                break;
            case 3: // puzzle
                GuiGlobals.Instance.StartPuzzle();
                Close();
                break;
        }
        GuiGlobals.Instance.HideWorldMap();
    }

    public void LoadShopEnd() {
        SceneManager.LoadScene("Shop");
        StartCoroutine(_OnLevelWasLoadedEnd());
    }

    IEnumerator _OnLevelWasLoadedEnd() {
        yield return null;

        // waits for level to load, then fires below code
        Close();
        PlayerGlobals.Instance.SetCurrentWorld("world00");
        GuiGlobals.Instance.StartShop(PlayerGlobals.Instance.GetWorldName(), false);
        GuiGlobals.Instance.StartEndingScene();
        GuiGlobals.Instance.HideWorldMap();
    }

    public void _LoadShop()
    {
        SceneManager.LoadScene("Shop");
        StartCoroutine(_OnLevelWasLoaded(2));
    }
    
    protected void _LoadPuzzle()
    {
        SceneManager.LoadScene("Puzzle");
        StartCoroutine(_OnLevelWasLoaded(3));
    }
    
    protected void _OnWeaponClicked() {
        GuiGlobals.Instance.ShowConsumablesMenu(Constants.SellablesCategory.Weapon, Constants.SpecialCategory.Equipment, -1);
    }

    protected void _OnArmorClicked() {
        GuiGlobals.Instance.ShowConsumablesMenu(Constants.SellablesCategory.Armor, Constants.SpecialCategory.Equipment, -1);
    }
	
	protected void _OnBuffClicked() {
        GuiGlobals.Instance.ShowConsumablesMenu(Constants.SellablesCategory.Other, Constants.SpecialCategory.Buff, -1);
    }

    protected void _OnPurchaseClick()
    {
        var worldId = DataGlobals.Instance.GetCurrentWorldData();
        // Gold is taken first. The naming prompt, analytics, and reopen only happen after a
        // successful payment, even if the unlock call returns false.
        if (PlayerGlobals.Instance.SubtractGold(PlayerGlobals.Instance.GetUpdatedStorefrontCost(worldId.GetCost()), false))
        {
            var id = worldId.shop_unlock;
               
            if (PlayerGlobals.Instance.Unlock(id, null))
            {
                HelperGlobals.Instance.SendMessage(worldId.shop_unlock.ToString(), Constants.DebugType.Message);

                switch (id)
                {
                    case Constants.UnlockId.Purchase_First_Shop:
                        break;
                    case Constants.UnlockId.Purchase_Island_Shop:
                        HelperGlobals.Instance.SetSteamAchievement("UNLOCK_SECOND_SHOP");
                        break;
                    case Constants.UnlockId.Purchase_Pixel_Isle_Shop:
                        break;
                }
            }
            GuiGlobals.Instance.ShowInputMessage("What should your shop be called?", string.Format("{0}'s Shop", PlayerGlobals.Instance.GetPlayerName()), true, _PurchaseAShop);

            var eventType = "worldUnlock";
            var events = new Dictionary<string, object>();
            events.Add("quest_id", worldId.shop_unlock);
            events.Add("game_date", string.Format("Y{0}:M{1}:D{2}", PlayerGlobals.Instance.GetGameTime().Year, PlayerGlobals.Instance.GetGameTime().Month, PlayerGlobals.Instance.GetGameTime().Day));
            events.Add("goldLeft", PlayerGlobals.Instance.GetGold());
            Analytics.CustomEvent(eventType, events);

            if(!PlayerGlobals.Instance.HasSeenFirstShopTutorial()) {
                PlayerGlobals.Instance.ResetFirstShopTutorial(1);
            }

            // Reopens the window so _OnOpen rebuilds the shop state now that it is unlocked.
            Open();
        }
        else
        {
            GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(", true, null, null);
        }
    }

    protected void _PurchaseAShop(string name) {
        _yourShopName.text = name;
        PlayerGlobals.Instance.SetWorldName(name);
        if (PlayerGlobals.Instance.GetNumberWorlds() > 1)
        {
            HelperGlobals.Instance.SetSteamAchievement("UNLOCK_SECOND_SHOP");
        }
        _OnYourShopClick();
    }

    protected void _OnYourShopClick()
    {
        GuiGlobals.Instance.ShowMessageOverlay(string.Empty, false, null, false);
        // A shop with an assigned manager asks first; confirming clears the manager before the
        // shop loads. Declining does nothing.
        if (PlayerGlobals.Instance.GetCurrentManager() != null) {
            GuiGlobals.Instance.ShowSimpleOptionMessage("You currently have a manager assigned to this shop. Would you like to cancel management?", true, _LoadAndResetShop, null);
        } else {
            _LoadYourShop();
        }
    }

    protected void _LoadAndResetShop() {
        PlayerGlobals.Instance.SetManager(PlayerGlobals.Instance.GetCurrentWorld(), null);
        _LoadYourShop();
    }

    protected void _LoadYourShop() {
        _LoadShop();
    }

    void _UpdateBagText() {
        _bagName.text = DataGlobals.Instance.GetProductData(PlayerGlobals.Instance.GetCurrentBag()).name;
        // Picks "slot" or "slots" based on whether the bonus is 1.
        _bagDesc.text= DataGlobals.Instance.GetProductData(PlayerGlobals.Instance.GetCurrentBag()).desc + string.Format("\nThis bag has [B8FFC1]{0}[-] belt slot{1}", PlayerGlobals.Instance._GetBagBeltBonus(), PlayerGlobals.Instance._GetBagBeltBonus() == 1 ? string.Empty : "s");

        _ShowBagPreview();

        _yourBagButton.transform.Find("Label").GetComponent<UILabel>().text = DataGlobals.Instance.GetProductData(PlayerGlobals.Instance.GetCurrentBag()).name;
        // The tutorial arrow only appears when the bag button is visible and there is more than
        // one bag to choose from.
        if (_yourBagButton.gameObject.activeSelf && !PlayerGlobals.Instance.HasSeenTutorial("bag_tutorial") && GuiGlobals.Instance.IsTutorialOn() && PlayerGlobals.Instance.GetOwnedBags().Count > 1) {
            _yourBagArrow.SetActive(true);
        }
    }

    void _ShowBagPreview() {
        // reset the preview
        HelperGlobals.Instance.DestroyAllChildren(_goBag.transform);

        // Generate PREVIEW
        // Middle of Backpack Center
        var grid = DataGlobals.Instance.GetBagType(PlayerGlobals.Instance.GetCurrentBag());
        var x = grid.GetLength(0);
        var y = grid.GetLength(1);
        var size = 8;
        // Centers the grid at 8 units per tile using integer halves; for example, a 5x4 grid gets
        // offsets of -16 and -16.
        var xOffset = 0f - ((x / 2) * size);
        var yOffset = 0f - ((y / 2) * size);
        var offset = new Vector3(xOffset, yOffset, 0);
        HoverScript hs;
        Constants.GridTileType t = Constants.GridTileType.eNormal;
        for (int i = 0; i < x; i++) {
            for (int j = 0; j < y; j++) {
                GameObject sprite = NGUITools.AddChild(_goBag, BagPreviewGrid.gameObject);
                sprite.transform.localPosition =
                    new Vector3((float)i * size, (float)j * size, 0) + offset;
                UISprite uiSprite = sprite.GetComponent<UISprite>();
                t = (Constants.GridTileType)grid[i, j];
                uiSprite.SetDimensions(size, size);
                uiSprite.color = Constants.GetTileColor(t);
                hs = sprite.GetComponent<HoverScript>();
                // Only special tiles get a tooltip; normal tiles have no hover callbacks.
                if(t != Constants.GridTileType.eNormal) {
                    hs.SetHoverCallbacks(Constants.GetGridTileTypeString(t), _OnHoverGrid, _OnHoverGridOut);
                }
            }
        }
    }

    void _OnHoverGrid(string id) {
        GuiGlobals.Instance.Force2DTooltipAlpha(string.Format("{0} Tile", id) , HelperGlobals.Instance.GetExtraCameraWorldPos(new Vector3(0f, 8f, 0f)), 1f);
    }

    void _OnHoverGridOut(string id) {
        GuiGlobals.Instance.ForceHide2DTooltip();
    }

    protected void _OnYourBagClick() {
        _yourBagArrow.SetActive(false);
        GuiGlobals.Instance.ShowMessageOverlay(string.Empty, false, null, false);
        HelperGlobals.Instance.DestroyAllChildren(_bagGrid.transform);
        _buttonBags.Clear();

        UIButton bagButton;
        EventDelegate ed;
        
        foreach (var bagId in PlayerGlobals.Instance.GetOwnedBags()) {
            var gui = NGUITools.AddChild(_bagGrid.gameObject, BagButton);
            gui.transform.Find("Label").GetComponent<UILabel>().text = DataGlobals.Instance.GetProductData(bagId).name;
            gui.name = bagId;
            
            bagButton = gui.GetComponent<UIButton>();
            ed = new EventDelegate(this, "_OnBagIdClick");
            ed.parameters[0].value = bagId;
            bagButton.onClick.Add(ed);
            _buttonBags.Add(bagButton);
        }

        _paneBag.Open();
        _bagGrid.repositionNow = true;
    }

    protected void _OnBagIdClick(string id) {
        // Picking the bag already in use returns early, so belt items are not trimmed needlessly.
        if(id == PlayerGlobals.Instance.GetCurrentBag()) {
            return;
        }
        // The belt is trimmed before and after the bag swap, so it is cut down to whichever belt
        // size is smaller, the old bag's or the new one's.
        _ResetBelt();
        PlayerGlobals.Instance.SetCurrentBag(id);
        _ResetBelt();
        _UpdateBagText();
    }

    protected bool _OnFinishedPrepareClick() {
        var data = DataGlobals.Instance.GetDungeonDataById(PlayerGlobals.Instance.GetCurrentDungeonId());
        if (data == null) { return false; }

        var cost = PlayerGlobals.Instance.GetUpdatedDungeonCost(data.GetCost());

        // For this dungeon, once its unlock is reached, the entry price comes from the enemy count
        // label instead of the dungeon data.
        if(PlayerGlobals.Instance.GetCurrentDungeonId() == "cave_dungeon01" && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_cave_dungeon)) {
            cost = _GetDungeonCost();
        }

        // Gold is taken before the puzzle scene loads; if the subtraction fails, nothing loads and
        // the player stays on the prepare screen.
        if (!PlayerGlobals.Instance.SubtractGold(cost, false)) {
            GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(", true, null, null);
            return false;
        }

        _LoadPuzzle();
        return true;
    }

    protected void _OnDungeonClick(string dungeonId, int arbitrary) {
        GuiGlobals.Instance.ShowMessageOverlay(string.Empty, false, null, false);
        GuiGlobals.Instance.SetMode(Constants.MenuButton.Dungeon);
        PlayerGlobals.Instance.SetCurrentDungeon(dungeonId);
        // Only the endless tunnel (once its unlock is reached) shows the enemy count row, starting
        // at the dungeon's count, with its button priced for that count as Ready charges it.
        var endless = dungeonId == "cave_dungeon01" && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_cave_dungeon);
        _endlessCountTransform.gameObject.SetActive(endless);
        _lblNumEnem.text = DataGlobals.Instance.GetDungeonDataById(dungeonId).EnemyCount.ToString();
        if (endless) _RefreshDungeonCost(_GetDungeonCost());
        // The prepare pane only opens in dungeon or cave worlds after merchant selling is
        // unlocked. Anything else goes straight to paying and loading.
        if (DataGlobals.Instance.GetCurrentWorldData().category == "dungeon" ||  DataGlobals.Instance.GetCurrentWorldData().category == "cave") {
            if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Merchant_Selling))
            {
                if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Pet_Adoptions))
                {
                    _titlePets.gameObject.SetActive(true);
                    _panePets.gameObject.SetActive(true);
                } else {
                    _titlePets.gameObject.SetActive(false);
                    _panePets.gameObject.SetActive(false);
                }

                if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_cave))
                {
                    _titleFriends.gameObject.SetActive(true);
                    _paneFriends.gameObject.SetActive(true);
                } else {
                    _titleFriends.gameObject.SetActive(false);
                    _paneFriends.gameObject.SetActive(false);
                }

                UpdatePrepareBuffText();

                _panePrepare.Open();
                return;
            }
        }

        // Exploration points are only given on this direct path, once the entry is paid; the
        // prepare-pane path returns earlier.
        if (_OnFinishedPrepareClick()) {
            PlayerGlobals.Instance.AddExplorationPoints(arbitrary * 4);
        }
    }

    public void ForceFirstDungeon() {
        _OnDungeonClick("dungeon00", 1);
    }
}
