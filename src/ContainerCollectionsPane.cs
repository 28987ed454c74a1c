/*
 * A collections window lists one category of player content at a time: villagers, quests,
 * dungeons, boosts, recipes or pets. Each entry becomes a button in a scrollable grid, and
 * hovering a button fills a detail panel with that entry's details. ShowMenu is the single entry
 * point. It clears the grid, calls the builder for the chosen category, hides the detail panel and
 * opens the window. Builders and hover handlers share the cached widgets set up in _OnAwake, so
 * that method must run before any of them. In dungeon mode, clicking a pet adds it as a companion
 * and closes the window.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Window for browsing collections. _OnAwake caches child widgets by name, ShowMenu builds the
/// grid, each hover callback writes into the shared _itemFocus and _effectsLabel, and _OnClose
/// destroys the buttons again.
/// </summary>
public class ContainerCollectionsPane : BaseWindow 
{
    /// <summary>
    /// Prefabs cloned as grid rows. VillagerButton is used for villagers, recipes and pets, which
    /// show a sprite and a cost or tier line. QuestButton is used for quests, boosts and dungeons.
    /// </summary>
    public GameObject VillagerButton;
    public GameObject QuestButton;

    /// <summary>
    /// Sprite collections passed into row and detail setup: Character for villagers, Merchandise
    /// for recipes (list row and hover detail), Enemy for pets.
    /// </summary>
    public tk2dSpriteCollectionData Character_Collection_Data;
    public tk2dSpriteCollectionData Merchandise_Collection_Data;
    public tk2dSpriteCollectionData Puzzle_Collection_Data;
    public tk2dSpriteCollectionData Enemy_Collection_Data;

    /// <summary>
    /// Left-hand list: _grid is the child named "Grid" inside _scrollView, and every row button is
    /// added as its child.
    /// </summary>
    private UIScrollView  _scrollView = null;   
    private UIGrid        _grid = null;
    private List<ButtonCollectionBase> _collectionButtons = null;

    /// <summary>
    /// Right-hand detail scroll view holding the focused item and the effects text that the hover
    /// callbacks overwrite.
    /// </summary>
    private UIScrollView _panelInfo = null;
    private ButtonObjectBuildItem  _itemFocus = null;
    private UILabel _effectsLabel = null;
    /// <summary>
    /// "Label" child of the focused item, switched on only by the villager hover and switched off
    /// again by ShowMenu.
    /// </summary>
    private GameObject _goSpecial = null;

    /// <summary>
    /// Shop summary block, active only for the boosts category; it holds the world name, the
    /// decoration scores and the bulk bin toggle.
    /// </summary>
    private GameObject _goShopInfo = null;
    private UIToggle _binToggle = null;

    private UILabel _siName = null;
    private UILabel _siOverall = null;
    private UILabel _siCute = null;
    private UILabel _siCool = null;
    private UILabel _siFunny = null;
    private UILabel _siScary = null;
    private UILabel _siFestive = null;

    public ContainerCollectionsPane()
    {
    }

    /// <summary>
    /// Resolves every widget by child name, so renaming or moving one of these objects makes
    /// Transform.Find return null and the following GetComponent call throw. It also registers the
    /// toggle handler, which both stores the choice and applies it to PlayerGlobals.
    /// </summary>
    public override void _OnAwake()
    {
        _scrollView = transform.Find("Panel_CollectionScrollview").GetComponent<UIScrollView>();
        _grid = _scrollView.transform.Find("Grid").GetComponent<UIGrid>();
        _collectionButtons = new List<ButtonCollectionBase>();

        _panelInfo = transform.Find("Panel_CollectionInfoScrollview").GetComponent<UIScrollView>();
        _itemFocus = _panelInfo.transform.Find("Item").GetComponent<ButtonObjectBuildItem>();
        _goSpecial = _itemFocus.transform.Find("Label").gameObject;

        _effectsLabel = _panelInfo.transform.Find("Effects").GetComponent<UILabel>();

        _goShopInfo = transform.Find("ShopInfo").gameObject;
        _siName = _goShopInfo.transform.Find("Name").GetComponent<UILabel>();
        _siOverall = _goShopInfo.transform.Find("Overall").GetComponent<UILabel>();
        _siCute = _goShopInfo.transform.Find("Cute").GetComponent<UILabel>();
        _siCool = _goShopInfo.transform.Find("Cool").GetComponent<UILabel>();
        _siFunny = _goShopInfo.transform.Find("Funny").GetComponent<UILabel>();
        _siScary = _goShopInfo.transform.Find("Scary").GetComponent<UILabel>();
        _siFestive = _goShopInfo.transform.Find("Festive").GetComponent<UILabel>();
        _binToggle = _goShopInfo.transform.Find("BulkBinToggle").GetComponent<UIToggle>();
        EventDelegate.Add(_binToggle.onChange, this._OnBulkBinToggleChange);
    }

    /// <summary>
    /// Restores the bulk bin toggle before the base start logic runs.
    /// </summary>
    public override void _OnStart()
    {
        // A stored 1 maps to on and any other stored number to off. The assignment right after
        // then sets the toggle on in every case.
        if(PlayerPrefs.HasKey("BulkBinToggle")){
            _binToggle.value = (PlayerPrefs.GetInt("BulkBinToggle") == 1 ? true : false);
        }
        // make sure it's true no matter what for new saves
        _binToggle.value = true;
        base._OnStart();
    }

    /// <summary>
    /// Keeps the saved preference and the live game setting in step. It writes 1 or 0 under
    /// "BulkBinToggle", the same key _OnStart reads, and passes the same boolean to ToggleBulkBin.
    /// </summary>
    protected void _OnBulkBinToggleChange()
    {
        if (_binToggle.value) {
            PlayerPrefs.SetInt("BulkBinToggle", 1);
            PlayerGlobals.Instance.ToggleBulkBin(true);
        }else{
            PlayerPrefs.SetInt("BulkBinToggle", 0);
            PlayerGlobals.Instance.ToggleBulkBin(false);
        }
    }

    /// <summary>
    /// Rebuilds the pane for one category. The old rows are destroyed before the builder adds new
    /// ones, so switching categories never mixes rows. An enum value with no case leaves the grid
    /// empty but still opens the window.
    /// </summary>
    public void ShowMenu(Constants.CollectionButton type)
    {
        // The dungeon's preparation opens the pets here to pick one, and stays open under it.
        if (GuiGlobals.Instance.GetMode() != Constants.MenuButton.Dungeon) {
            GuiGlobals.Instance.CloseTownPanel();
        }
        // Clears rows left over from the previous call, since every builder only adds children.
        HelperGlobals.Instance.DestroyAllChildren(_grid.transform);

        // We show the shop only for boosts
        if (type == Constants.CollectionButton.Boosts) {
            _goShopInfo.SetActive(true);
        } else {
            _goShopInfo.SetActive(false);
        }

        switch (type)
        {
            case Constants.CollectionButton.Quests:
                  this._ShowQuests();
                  break;
            case Constants.CollectionButton.Dungeons:
                  this._ShowDungeons();
                  break;
            case Constants.CollectionButton.Boosts:
                  this._ShowBoosts();
                  break;
            case Constants.CollectionButton.Villagers:
                  this._ShowVillagers();
                  break;
            case Constants.CollectionButton.Recipes:
                  this._ShowRecipes();
                  break;
            case Constants.CollectionButton.Pets:
                  this._ShowPets();
                  break;
            default:
                  break;
        }

        // Detail widgets start hidden on every open, including the villager-only label; a hover
        // callback shows them again. The bulk bin toggle is hidden here even though the shop block
        // may be active.
        _goSpecial.SetActive(false);
        _itemFocus.gameObject.SetActive(false);
        _effectsLabel.gameObject.SetActive(false);
        _binToggle.gameObject.SetActive(false);

        // The window is opened first. The scroll view is reset on both sides of the grid
        // reposition, so it is aligned to the newly laid-out rows and starts at their beginning.
        Open();
        _scrollView.ResetPosition();
        _grid.Reposition();
        _scrollView.ResetPosition();
    }

    /// <summary>
    /// Lists villagers whose class has a positive affinity. Unknown character ids, classes with
    /// zero or negative affinity, and seven fixed ids are skipped.
    /// </summary>
    protected void _ShowVillagers()
    {
        GameObject newButtonObject;
        ButtonCollectionVillager newButton;
        HoverScript hoverScript;

        foreach(KeyValuePair<string, CharacterData> entry in DataGlobals.Instance.GetCharacters())
        {
            CharacterData charData = DataGlobals.Instance.GetCharacterDataById(entry.Key);
            if (charData == null) continue;

            int affinity = PlayerGlobals.Instance.GetAffinity(charData.hero_class);
            if (affinity <= 0) continue;

            // These ids never get a row, whatever their affinity.
            if (entry.Key == "king00" || entry.Key == "queen00" || entry.Key == "plebian00" || entry.Key == "plebian01"
                || entry.Key == "blacksmith01" || entry.Key == "merchant01" || entry.Key == "merchant02")
            {
                continue;
            }

            newButtonObject = NGUITools.AddChild(_grid.gameObject, this.VillagerButton);
            newButton = newButtonObject.GetComponent<ButtonCollectionVillager>();
            // Bracketed hex codes are inline colour tags and "[-]" ends a colour. With affinity 12
            // and a plural class name, for example, the line reads "12 total sold to all" followed
            // by that name.
            string  classAmountString = string.Format("[86ACBF]{0} total sold to all {1}[-]", affinity, Constants.GetHeroClassStringPluralFromClass(charData.hero_class));
            // Header shows gender and class, then the per-character affinity points and companion
            // level, both looked up by character id.
            string topText = string.Format("[FF8400]{0} {1}[-] [86ACBF]AFF:[-] [5d0f7e]{2}[-] [86ACBF]| LVL:[-] [5d0f7e]{3}[-]", charData.gender, charData.hero_class.ToString(), PlayerGlobals.Instance.GetAffinityPoints(entry.Key), PlayerGlobals.Instance.GetCompanionLevel(entry.Key));
            newButton.SetInfo(entry.Key, topText, "[86ACBF]" + charData.desc + "[-]", Constants.CollectionButton.Villagers, Character_Collection_Data, charData.sprite, classAmountString, this._OnClickCallback);

            hoverScript = newButtonObject.GetComponent<HoverScript>();
            hoverScript.SetHoverCallbacks(entry.Key, this._VillagerCallback, this._OnCollectionHoverOut);
        }
    }

    /// <summary>
    /// Lists at most six quests that are still locked, skipping entries with no unlock data. A
    /// quest appears when its unhide_quest is ShowByDefault or when that gating quest is already
    /// unlocked.
    /// </summary>
    protected void _ShowQuests()
    {
        GameObject newButtonObject;
        ButtonCollectionBase newButton;
        HoverScript hoverScript;

        int counter = 0;

        foreach(KeyValuePair<string, Constants.UnlockId> entry in DataGlobals.Instance.GetMappedQuests())
        {
            Constants.UnlockId unlockId = DataGlobals.Instance.GetQuestIdFromMap(entry.Key);
            UnlockData unlockData = DataGlobals.Instance.GetUnlockData(unlockId);

            if (unlockData == null) continue;
            if (PlayerGlobals.Instance.IsQuestUnlocked(unlockId)) continue;
            // Each added row raises counter, and the break after the sixth row ends the loop. The
            // result is a cap of six rows, taken in the dictionary's enumeration order.
            if (counter > 5) continue;

            // The second half of this condition repeats the first test negated, so the test
            // reduces to "shown by default, or its gating quest is unlocked".
            if( unlockData.unhide_quest == Constants.UnlockId.ShowByDefault 
                || (unlockData.unhide_quest != Constants.UnlockId.ShowByDefault && PlayerGlobals.Instance.IsQuestUnlocked(unlockData.unhide_quest)) )
            {
                newButtonObject = NGUITools.AddChild(_grid.gameObject, this.QuestButton);
                newButton = newButtonObject.GetComponent<ButtonCollectionBase>();

                // Add buttons with text of reward type
                string rewardsDescription = string.Empty;
                // Builds the reward summary. Zero rewards give an empty string, one gives "Reward:
                // X", and two rewards in categories A and B give "Rewards: A, B".
                if (unlockData.GetRewardsList().Count == 1) {
                    rewardsDescription = "Reward: ";
                } else if (unlockData.GetRewardsList().Count > 1) {
                    rewardsDescription = string.Format("Rewards: ");
                }
                for (int i = 0; i < unlockData.GetRewardsList().Count; i++) {
                    if (i != 0) {
                        rewardsDescription += ", ";
                    }
                    rewardsDescription += string.Format("{0}", unlockData.GetReward(i).GetCategory().ToString());
                }

                // The trailing false and the true used for boosts and dungeons are the last
                // SetInfo argument; quest rows and decoration rows pass false.
                newButton.SetInfo(entry.Key, unlockData.name, unlockData.desc, "ScrollContent_03", rewardsDescription, this._OnClickCallback, false);

                hoverScript = newButtonObject.GetComponent<HoverScript>();
                hoverScript.SetHoverCallbacks(entry.Key, this._QuestCallback, this._OnCollectionHoverOut);

                counter += 1;
                if (counter > 5) break;
            }
        }
    }

    /// <summary>
    /// Fills the shop summary with the world name and six decoration scores: overall from the
    /// Default style, then cute, cool, funny, scary and festive. It then adds one row per current
    /// world buff (decorations), followed by one row per global skill effect (boosts).
    /// </summary>
    protected void _ShowBoosts()
    {
        _siName.text = PlayerGlobals.Instance.GetWorldName();
        _siOverall.text = PlayerGlobals.Instance.GetDecorationScore(Constants.DecorationStyle.Default).ToString();
        _siCute.text = PlayerGlobals.Instance.GetDecorationScore(Constants.DecorationStyle.Cute).ToString();
        _siCool.text = PlayerGlobals.Instance.GetDecorationScore(Constants.DecorationStyle.Cool).ToString();
        _siFunny.text = PlayerGlobals.Instance.GetDecorationScore(Constants.DecorationStyle.Funny).ToString();
        _siScary.text = PlayerGlobals.Instance.GetDecorationScore(Constants.DecorationStyle.Scary).ToString();
        _siFestive.text = PlayerGlobals.Instance.GetDecorationScore(Constants.DecorationStyle.Festive).ToString();

        GameObject newButtonObject;
        ButtonCollectionBase newButton;
        HoverScript hoverScript;

        // Show Decorations
        foreach(KeyValuePair<string, int> entry in GuiGlobals.Instance.GetCurrentWorldBuffs())  
        {
            SkillData skillData =   DataGlobals.Instance.GetSkillData(entry.Key);
            
            newButtonObject = NGUITools.AddChild(_grid.gameObject, this.QuestButton);
            newButton = newButtonObject.GetComponent<ButtonCollectionBase>();

            // The dictionary value is the stack count, so a value of 3 shows as "Stacked x3".
            string rewardsDescription = string.Format("Stacked x{0}", entry.Value);
            newButton.SetInfo(entry.Key, skillData.name, skillData.desc, "ScrollContent_03", rewardsDescription, this._OnClickCallback, false);

            hoverScript = newButtonObject.GetComponent<HoverScript>();
            hoverScript.SetHoverCallbacks(entry.Key, this._BoostCallback, this._OnCollectionHoverOut);    
        }

        // Show Boosts
        foreach(KeyValuePair<string, int> entry in PlayerGlobals.Instance.GetGlobalSkillEffects())  
        {
            SkillData skillData =   DataGlobals.Instance.GetSkillData(entry.Key);
            
            newButtonObject = NGUITools.AddChild(_grid.gameObject, this.QuestButton);
            newButton = newButtonObject.GetComponent<ButtonCollectionBase>();

            string rewardsDescription = string.Format("Stacked x{0}", entry.Value);
            newButton.SetInfo(entry.Key, skillData.name, skillData.desc, "ScrollContent_03", rewardsDescription, this._OnClickCallback, true);

            hoverScript = newButtonObject.GetComponent<HoverScript>();
            hoverScript.SetHoverCallbacks(entry.Key, this._BoostCallback, this._OnCollectionHoverOut);
        }

        // The hint text is set only when there are no global skill effects. ShowMenu hides the
        // effects label right after this builder returns, so the text waits there until a hover
        // shows the label.
        if (PlayerGlobals.Instance.GetGlobalSkillEffects().Count <= 0) {
            _effectsLabel.text = "Buy decorations from the merchant or find them around the world";
        }
    }

    /// <summary>
    /// Lists dungeons whose tutorial, keyed by the dungeon's sprite, has been seen and whose unlock
    /// quest is done. Dungeons in the "other_shop" category are left out.
    /// </summary>
    protected void _ShowDungeons()
    {
        GameObject newButtonObject;
        ButtonCollectionBase newButton;
        HoverScript hoverScript;

        foreach(KeyValuePair<string, DungeonData> entry in DataGlobals.Instance.GetDungeons())
        {
            if (!PlayerGlobals.Instance.HasSeenTutorial(entry.Value.sprite)) {
                continue;
            }
            if (!PlayerGlobals.Instance.IsQuestUnlocked(entry.Value.unlock)
                || entry.Value.category == "other_shop") {
                continue;
            }

            newButtonObject = NGUITools.AddChild(_grid.gameObject, this.QuestButton);
            newButton = newButtonObject.GetComponent<ButtonCollectionBase>();

            // The row shows the cost after GetUpdatedDungeonCost, while the hover detail in
            // _DungeonCallback prints the base GetCost value.
            string entryCost = string.Format("Cost to Enter: [ffffff]{0}[-]", PlayerGlobals.Instance.GetUpdatedDungeonCost(entry.Value.GetCost()));
            newButton.SetInfo(entry.Key, entry.Value.name, entry.Value.desc, "ScrollContent_03", entryCost, this._OnClickCallback, true);

            hoverScript = newButtonObject.GetComponent<HoverScript>();
            hoverScript.SetHoverCallbacks(entry.Key, this._DungeonCallback, this._OnCollectionHoverOut);
        }
    }

    /// <summary>
    /// One row per owned recipe. The row icon and sell price come from the equipment whose id is
    /// the recipe's sprite field.
    /// </summary>
    protected void _ShowRecipes()
    {
        GameObject newButtonObject;
        ButtonCollectionVillager newButton;
        HoverScript hoverScript;

        foreach(string id in PlayerGlobals.Instance.GetOwnedRecipes())
        {
            RecipeData recipeData =    DataGlobals.Instance.GetRecipeData(id);

            newButtonObject = NGUITools.AddChild(_grid.gameObject, this.VillagerButton);
            newButton = newButtonObject.GetComponent<ButtonCollectionVillager>();

            hoverScript = newButtonObject.GetComponent<HoverScript>();
            hoverScript.SetHoverCallbacks(id, this._RecipeCallback, this._OnCollectionHoverOut);
            
            int cost = recipeData.GetCost();
            string strCost = cost.ToString();
            // Once the world has started, a craft cost changed by modifiers is marked with a green
            // asterisk. The number shown is still the base cost: a base of 1500 with an updated
            // cost of 1200 shows "*1,500", grouped by the current culture.
            if (GuiGlobals.Instance.IsWorldStarted() && PlayerGlobals.Instance.GetUpdatedCraftCost(recipeData.GetCost()) != recipeData.GetCost()) {
                strCost = string.Format("[376b03]*{0:n0}[-]", cost);
            }
            string costDescr = string.Format("[000000]Cost to Make: {0}G Sell Price: {1}G[-]", strCost, string.Format("[376b03]{0:n0}[-]", DataGlobals.Instance.GetEquipmentById(recipeData.sprite).GetCost()));

            string equipmentId = DataGlobals.Instance.GetEquipmentById(recipeData.sprite).sprite;
            newButton.SetInfo(id, "[86ACBF]" + recipeData.name + "[-]", recipeData.desc, Constants.CollectionButton.Recipes, Merchandise_Collection_Data, equipmentId, costDescr, this._OnClickCallback);

            hoverScript = newButtonObject.GetComponent<HoverScript>();
            hoverScript.SetHoverCallbacks(id, this._RecipeCallback, this._OnCollectionHoverOut);
        }
    }

    /// <summary>
    /// One row per owned pet, each showing its tier. Clicks go to _PetClickCallback instead of the
    /// shared no-op handler.
    /// </summary>
    protected void _ShowPets()
    {
        GameObject newButtonObject;
        ButtonCollectionVillager newButton;
        HoverScript hoverScript;

        foreach(string id in PlayerGlobals.Instance.GetOwnedPets())
        {
            PetData petData =    DataGlobals.Instance.GetPetDataById(id);

            newButtonObject = NGUITools.AddChild(_grid.gameObject, this.VillagerButton);
            newButton = newButtonObject.GetComponent<ButtonCollectionVillager>();

            hoverScript = newButtonObject.GetComponent<HoverScript>();
            hoverScript.SetHoverCallbacks(id, this._PetCallback, this._OnCollectionHoverOut);

            //this _PetClickCallback is what you use to make stuff happen when you click on a pet
            newButton.SetInfo(id, petData.name, petData.desc, Constants.CollectionButton.Pets, Enemy_Collection_Data, petData.sprite, "Tier: " + petData.tier.ToString(), this._PetClickCallback);

            hoverScript = newButtonObject.GetComponent<HoverScript>();
            hoverScript.SetHoverCallbacks(id, this._PetCallback, this._OnCollectionHoverOut);

            // During dungeon preparation, pets that are already active are disabled so they cannot
            // be picked again. Everywhere else, every pet row is enabled.
            if (GuiGlobals.Instance.GetMode() == Constants.MenuButton.Dungeon && PlayerGlobals.Instance.IsPetActive(id)) {
                newButton.EnableButton(false);
            } else {
                newButton.EnableButton(true);
            }
        }
    }

    /// <summary>
    /// Row clicks for every category except pets end here and change nothing.
    /// </summary>
    protected void _OnClickCallback(string id)
    {
    }

    /// <summary>
    /// Hover-out does nothing, so the detail panel keeps the last hovered entry until another hover
    /// or ShowMenu replaces it.
    /// </summary>
    protected void _OnCollectionHoverOut(string id)
    {     
    }

    /// <summary>
    /// Shows a dungeon in the detail panel with a fixed village icon and the dungeon's sprite as
    /// its type. The effects text is item info and enemy info separated by a blank line.
    /// </summary>
    protected void _DungeonCallback(string id)
    {
        DungeonData dungeonData = DataGlobals.Instance.GetDungeonDataById(id);
    
        string costDescr = string.Format("Cost to Enter: [E68F8F]{0}[-]", dungeonData.GetCost());
        _itemFocus.Initialize(id, string.Format("{0}", dungeonData.name), string.Format("Dungeon Type: {0}", dungeonData.sprite), costDescr, null, "village00", Constants.ProductCategory.Other, false, false);
        _effectsLabel.text = HelperGlobals.Instance.GetDungeonItemInfoString(dungeonData);
        _effectsLabel.text += "\n\n";
        _effectsLabel.text += HelperGlobals.Instance.GetDungeonEnemyInfoString(dungeonData);
      
        _itemFocus.gameObject.SetActive(true);
        _effectsLabel.gameObject.SetActive(true); 
    }

    /// <summary>
    /// Fills the detail panel for a character with the face sprite, companion skill and liked
    /// items. It adds unlocked gifts for the character's class and, once the island shop purchase
    /// is unlocked, the manager skill text.
    /// </summary>
    protected void _VillagerCallback(string id)
    {
        CharacterData characterData = DataGlobals.Instance.GetCharacterDataById(id);
        int affinity = PlayerGlobals.Instance.GetAffinity(characterData.hero_class);
        _goSpecial.SetActive(true);
        string classSkillName = string.Format("[E68F8FFF]Companion Skill:\n[-] {0}", Constants.GetHeroClassSkillName(characterData.hero_class));
        string classString = string.Format("{0} {1}", characterData.gender, characterData.hero_class.ToString());

        _itemFocus.Initialize(id, string.Format("{0}", characterData.name), characterData.desc, classSkillName, null, characterData.face_sprite, Constants.ProductCategory.Other);

        _effectsLabel.text = string.Format("[E68F8F]{0} Preferences:[-]", classString);
        int counter = 0;
        // Joins liked items with commas and turns underscores into spaces, so "a_b" and "c" become
        // " a b, c".
        foreach (string liked in characterData.GetLikedItems()) {
            if (counter > 0) {
                _effectsLabel.text += ",";
            }
            _effectsLabel.text += string.Format(" {0}", liked.Replace('_', ' '));
            counter++;
        }

        // The gifts heading appears only when the list is non-empty. The loop that follows then
        // adds nothing for an empty list.
        List<string> gifts = PlayerGlobals.Instance.GetGifts(characterData.hero_class);
        if (gifts.Count > 0) {
            _effectsLabel.text += string.Format("\n\n[E68F8F]Unlocked Gifts:[-]");
        }
        counter = 0;
        foreach (string gift in gifts) {
            if (counter > 0) {
                _effectsLabel.text += ",";
            }
            _effectsLabel.text += string.Format(" {0}", gift);
            counter++;
        }

        // The sell skill id is looked up again as skill data, and only its description is shown.
        if (characterData.GetSellSkill() != null && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Purchase_Island_Shop)) {
            _effectsLabel.text += string.Format("\n\n[E68F8F]Manager Skill:[-] \n-{0}", DataGlobals.Instance.GetSkillData(characterData.GetSellSkill()).desc);
        }
        

    
        _itemFocus.gameObject.SetActive(true);
        _effectsLabel.gameObject.SetActive(true);

        // A trailing newline is appended after the label is already visible.
        _effectsLabel.text += string.Format("\n");
    }

    /// <summary>
    /// Shows a quest's name, description and point cost with a fixed bulb icon. Each reward's
    /// category goes on its own " -" line under a Rewards heading.
    /// </summary>
    protected void _QuestCallback(string id)
    {
        Constants.UnlockId unlockId = DataGlobals.Instance.GetQuestIdFromMap(id);
        UnlockData unlockData =    DataGlobals.Instance.GetUnlockData(unlockId);

        _itemFocus.Initialize(id, unlockData.name, unlockData.desc, string.Format("Points: {0}", unlockData.GetCost()), null, "bulb01", Constants.ProductCategory.Other, false, true);
        // Cleared first because the following lines only append.
        _effectsLabel.text = string.Empty;

        RewardData rewardData;
        List<string> list = unlockData.GetRewardsList();
        if (list.Count > 0) {
            _effectsLabel.text += string.Format("[E68F8F]Rewards:[-]");
        }
        foreach (string reward in list) {
            rewardData = DataGlobals.Instance.GetRewardData(reward);
            _effectsLabel.text += string.Format("\n -{0}", rewardData.GetCategory());
        }
    
        _itemFocus.gameObject.SetActive(true);
        _effectsLabel.gameObject.SetActive(true);      

        // Scrolls the detail panel back to the start for the new text.
        _panelInfo.ResetPosition();
    }

    /// <summary>
    /// Shows a boost or decoration with its stack count. Global skill effects are checked before
    /// world buffs, so an id found in both reports the global count. An id in neither reports 1.
    /// </summary>
    protected void _BoostCallback(string id)
    {
        SkillData skillData = DataGlobals.Instance.GetSkillData(id);
        int amount = 1;
        Dictionary<string, int> effects = PlayerGlobals.Instance.GetGlobalSkillEffects();
        Dictionary<string, int> decorations = GuiGlobals.Instance.GetCurrentWorldBuffs();
        if (effects.ContainsKey(id)) {
            amount = effects[id];
        } else if (decorations.ContainsKey(id)) {
            amount = decorations[id];
        }
        // Singular only for exactly one: 1 gives "1 Stack" and 2 gives "2 Stacks".
        string amountStr = (amount == 1) ? string.Format("{0} Stack", amount) : string.Format("{0} Stacks", amount);

        _itemFocus.Initialize(id, skillData.name, skillData.desc, amountStr, null, "StarStat2", Constants.ProductCategory.Other, false, false);
        _itemFocus.gameObject.SetActive(true);
        _effectsLabel.gameObject.SetActive(false);      
    }

    /// <summary>
    /// Shows a recipe's base craft cost in gold, with the result equipment's sprite as its icon.
    /// The ingredient text is written into the effects label by the shared helper.
    /// </summary>
    protected void _RecipeCallback(string id)
    {
        RecipeData recipeData =    DataGlobals.Instance.GetRecipeData(id);
        _itemFocus.Initialize(id, recipeData.name, recipeData.desc, string.Format("Cost to Make: [B7FFC1]{0} Gold[-]", recipeData.GetCost()), Merchandise_Collection_Data, DataGlobals.Instance.GetEquipmentById(recipeData.GetResultEquipmentId()).sprite, Constants.ProductCategory.Recipe);
        HelperGlobals.Instance.UpdateRecipeText(_effectsLabel, recipeData);

        _itemFocus.gameObject.SetActive(true);
        _effectsLabel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hovering a pet hides the detail panel instead of filling it.
    /// </summary>
    protected void _PetCallback(string id)
    {
        PetData petData =    DataGlobals.Instance.GetPetDataById(id);

        _itemFocus.gameObject.SetActive(false);
        _effectsLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Outside dungeon mode a pet click does nothing. In dungeon mode the pet becomes a companion
    /// and the window closes, returning to the preparation screen underneath.
    /// </summary>
    protected void _PetClickCallback(string id)
    {
        if (GuiGlobals.Instance.GetMode() == Constants.MenuButton.Dungeon) {
            GuiGlobals.Instance.AddCompanion(id);
            this.Close();
        }
    }

    /// <summary>
    /// Resumes the shop before the base back handling.
    /// </summary>
    public override void _OnBack()
    {
        GuiGlobals.Instance.UnpauseShop();
        base._OnBack();
    }

    /// <summary>
    /// Destroys all row buttons before the base close logic, so a closed pane holds no rows and the
    /// next ShowMenu starts from an empty grid.
    /// </summary>
    public override void _OnClose()
    {
        HelperGlobals.Instance.DestroyAllChildren(this._grid.transform);
        base._OnClose();
    }
}
