/*
 * Builds the build menu: category tabs, a scrolling table of fixtures and a detail panel. The
 * switch button's label is both the text shown and the mode flag: while it reads the storage text,
 * _PopulateAll lists purchasable unlocked fixtures; otherwise it lists the player's stored
 * shelves. Clicking a row either buys a new fixture or places one from storage, then closes the
 * menu and shows the build overlap. _PopulateAll also counts unlocked fixtures per category and
 * compares them with the counts PlayerGlobals has stored, to light the "new" badges on the tabs.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContainerBuildMenu : BaseWindow {
    /// <summary>
    /// Prefab instanced once for each row in the table.
    /// </summary>
    public GameObject BuildItem;

    private Transform _buttonsTop;

    private UIScrollView _panelBuild;
    private UITable _table;

    private UIButton _editButton;
    private UIButton _upgradeButton;
    private UIButton _switchButton;
    private UILabel _switchLabel;
    private UISprite _newSprite1;
    private UISprite _newSprite2;
    private UISprite _newSprite3;
    private UIButton _purchaseButton;

    /// <summary>
    /// Detail preview filled by OnHoverBuild; it is created without a click callback.
    /// </summary>
    private ButtonObjectBuildItem _buttonFocus;
    private Transform _panelInfo;
    private UILabel _effectsLabel;

    /// <summary>
    /// The label names the view the button switches to, so it reads the storage text while the
    /// purchase list is shown.
    /// </summary>
    private const string ToInventory = "GO TO STORAGE";
    private const string ToPurchase = "GO TO PURCHASE";

    public override void _OnOpen()
    {
        // Fields used here are looked up in _OnStart, which must have run first.
        GuiGlobals.Instance.SetMode(Constants.MenuButton.Build);
        // Each open starts on the purchase list, whatever view was shown last.
        _switchLabel.text = ToInventory;
        _Repopulate();
        _effectsLabel.text = string.Empty;
        _buttonFocus.gameObject.SetActive(false);
        _editButton.gameObject.SetActive(false);
        base._OnOpen();

    }


    public override void _OnStart()
    {
        _editButton = transform.Find("EditButton").GetComponent<UIButton>();
        EventDelegate.Add(_editButton.onClick, _OnEditClicked);
        _upgradeButton = transform.Find("UpgradeButton").GetComponent<UIButton>();
        EventDelegate.Add(_upgradeButton.onClick, _OnUpgradeClicked);
        _upgradeButton.gameObject.SetActive(false);
        _switchButton = transform.Find("SwitchButton").GetComponent<UIButton>();
        EventDelegate.Add(_switchButton.onClick, _OnSwitchClicked);
        _switchLabel = _switchButton.transform.Find("Label").GetComponent<UILabel>();
        _panelInfo = transform.Find("Panel_BuildInfoScrollview");
        _purchaseButton = transform.Find("PurchaseButton").GetComponent<UIButton>();
        _buttonFocus = _panelInfo.Find("Item").GetComponent<ButtonObjectBuildItem>();
        _effectsLabel = _panelInfo.Find("Effects").GetComponent<UILabel>();
        _newSprite1 = transform.Find("New1").GetComponent<UISprite>();
        _newSprite1.gameObject.SetActive(false);
        _newSprite2 = transform.Find("New2").GetComponent<UISprite>();
        _newSprite2.gameObject.SetActive(false);
        _newSprite3 = transform.Find("New3").GetComponent<UISprite>();
        _newSprite3.gameObject.SetActive(false);

        _buttonsTop = transform.Find("TopGrid");
        _buildButtons = new List<ButtonObject>();
        // Tabs are found by the name suffix equal to the enum value and inserted at that index, so
        // ChangeCategory can index _buildButtons by the enum value; this relies on the values
        // being 0, 1, 2 and so on, which GetValues returns in ascending order.
        foreach (Constants.BuildCategory nitem in System.Enum.GetValues(typeof(Constants.BuildCategory)))
        {
            ButtonObject button = _buttonsTop.Find("CategoryTextButton" + (int)nitem).GetComponent<ButtonObject>();
            // NGUI resolves this delegate by the method name string, so renaming
            // _OnCategoryClicked breaks it without a compile error.
            EventDelegate ed = new EventDelegate(this, "_OnCategoryClicked");
            ed.parameters[0] = new EventDelegate.Parameter(nitem);
            EventDelegate.Add(button.onClick, ed);
            // The tab of the current category is disabled to mark it as selected; at start this is
            // the enum's default value.
            if (_currentCategory == nitem)
                button.Enable(false);
            _buildButtons.Insert((int)nitem, button);
        }

        _panelBuild = transform.Find("Panel_BuildScrollview").GetComponent<UIScrollView>();
        _table = _panelBuild.transform.Find("Table").GetComponent<UITable>();
        base._OnStart();
    }



    protected void _OnEditClicked()
    {
        Close();
        GuiGlobals.Instance.SetMode(Constants.MenuButton.Edit);

        // Fixture positions are remembered before the overlap is shown, on entering edit mode.
        GuiGlobals.Instance.RememberFixturePositions();
        GuiGlobals.Instance.ShowBuildOverlap(true);
    }

    protected void _OnUpgradeClicked()
    {
        Close();
        GuiGlobals.Instance.SetMode(Constants.MenuButton.Upgrade);
        GuiGlobals.Instance.ShowBuildOverlap(true);
    }

    protected void _OnSwitchClicked()
    {
        // Flipping the label flips the mode that _PopulateAll reads.
        if (_switchLabel.text == ToInventory)
        {
            _switchLabel.text = ToPurchase;
        }
        else
        {
            _switchLabel.text = ToInventory;
        }
        _Repopulate();
        _effectsLabel.text = string.Empty;
        // The focus preview is hidden because the hovered row was just destroyed.
        _buttonFocus.gameObject.SetActive(false);
    }

    private void Update()
    {

    }

    private Constants.BuildCategory _currentCategory;

    private void ChangeCategory(Constants.BuildCategory newCategory)
    {
        // Clicking the tab already shown does nothing and does not rebuild.
        if (_currentCategory == newCategory)
            return;
        _currentCategory = newCategory;
        foreach (Constants.BuildCategory nitem in System.Enum.GetValues(typeof(Constants.BuildCategory)))
        {
            if (_currentCategory == nitem)
                _buildButtons[(int)nitem].Enable(false);
            else
                _buildButtons[(int)nitem].Enable(true);
        }
        _Repopulate();
    }

    private List<ButtonObject> _buildButtons;

    private void _Repopulate()
    {
        // Existing rows are destroyed first, so every rebuild starts from an empty table.
        HelperGlobals.Instance.DestroyAllChildren(_table.transform);
        switch (_currentCategory)
        {
            case Constants.BuildCategory.Decoration:
                _PopulateAll(Constants.FixtureType.Decoration, false);
                break;
            // Special lists world-bound fixtures of any category, so it passes no type and sets
            // the special flag.
            case Constants.BuildCategory.Special:
                _PopulateAll(Constants.FixtureType.None, true);
                break;
            case Constants.BuildCategory.Fixtures:
            // Unknown categories fall back to shelves.
            default:
                _PopulateAll(Constants.FixtureType.Shelf, false);
                break;
        }
    }

    private void _OnCategoryClicked(Constants.BuildCategory menuItem)
    {
        ChangeCategory(menuItem);
    }

    private void _PopulateAll(Constants.FixtureType type, bool isSpecial = false)
    {
        GameObject temp;
        FixtureData data;
        int total = 0;
        // Shelf, decoration and special counts for the "new" badges.
        int total2 = 0;
        int total3 = 0;
        if (_switchLabel.text == ToInventory)
        {
            foreach (KeyValuePair<string, FixtureData> item in DataGlobals.Instance.GetFixtures())
            {
                data = item.Value;
                // Only visible fixtures whose unlock is known and done are listed or counted.
                if (data.hidden == true)
                    continue;
                if (data.unlock == Constants.UnlockId.NotFound)
                    continue;
                if (!PlayerGlobals.Instance.IsQuestUnlocked(data.unlock))
                    continue;
                // In special mode every remaining fixture ends in this branch, so the shelf and
                // decoration counts stay 0.
                if (isSpecial)
                {
                    if (data.GetAllowedWorld() == Constants.World.None)
                        continue;
                    if (data.GetAllowedWorld() != PlayerGlobals.Instance.GetCurrentWorld())
                        continue;
                    total3++;
                    temp = NGUITools.AddChild(_table.gameObject, BuildItem);
                    ButtonObjectBuildItem item2 = temp.GetComponent<ButtonObjectBuildItem>();
                    int baseCost = data.GetCost();
                    string costColor = baseCost.ToString();
                    // When upgrades change the price, the base cost is shown in cyan with an
                    // asterisk; for example base 1000 with updated 800 gives "[99ffff]*1,000[-]",
                    // while an unchanged price is plain "1000".
                    if (PlayerGlobals.Instance.GetUpdatedFixtureCost(data.GetCost()) != data.GetCost())
                    {
                        costColor = string.Format("[99ffff]*{0:n0}[-]", baseCost);
                    }
                    item2.Initialize(item.Key, data.name, 1.0f, costColor, data.sprite, Constants.RewardCategory.Fixture, OnClickId);

                    continue;
                }
                // Fixtures of other categories are counted toward their badge before being
                // skipped, so every tab's count is known whichever tab is shown.
                if (data.GetCategory() != type)
                {
                    if (data.GetCategory() == Constants.FixtureType.Shelf)
                        total++;
                    else if (data.GetCategory() == Constants.FixtureType.Decoration)
                        total2++;
                    continue;
                }
                else
                {
                    // These two checks drop every world-bound fixture from the Shelf and
                    // Decoration lists, because in this branch the type is always one of those;
                    // such fixtures appear only under Special.
                    if (data.GetAllowedWorld() != Constants.World.None && data.GetAllowedWorld() != PlayerGlobals.Instance.GetCurrentWorld())
                        continue;
                    if (data.GetAllowedWorld() != Constants.World.None)
                    {
                        if (data.GetCategory() == Constants.FixtureType.Shelf
                            || data.GetCategory() == Constants.FixtureType.Decoration)
                            continue;
                    }
                }

                if (data.GetCategory() == Constants.FixtureType.Shelf)
                    total++;
                else if (data.GetCategory() == Constants.FixtureType.Decoration)
                    total2++;

                temp = NGUITools.AddChild(_table.gameObject, BuildItem);
                ButtonObjectBuildItem item3 = temp.GetComponent<ButtonObjectBuildItem>();

                int baseCost2 = data.GetCost();
                string costColor2 = baseCost2.ToString();
                if (PlayerGlobals.Instance.GetUpdatedFixtureCost(data.GetCost()) != data.GetCost())
                {
                    costColor2 = string.Format("[99ffff]*{0:n0}[-]", baseCost2);
                }

                item3.Initialize(item.Key, data.name, 1.0f, costColor2, data.sprite, Constants.RewardCategory.Fixture, OnClickId);

            }

            // A badge lights when more fixtures are unlocked than were last seen, but the seen
            // count is stored only for the tab being shown. For example, 5 shelves against 3 seen
            // lights the shelf badge, and viewing Shelves stores 5.
            if (total > PlayerGlobals.Instance.GetSeenShelves())
            {
                _newSprite1.gameObject.SetActive(true);
                // The badges are turned off only in _OnClose, not here.
                if (type == Constants.FixtureType.Shelf)
                    PlayerGlobals.Instance.SetSeenShelves(total);
            }
            if (total2 > PlayerGlobals.Instance.GetSeenDecor())
            {
                _newSprite2.gameObject.SetActive(true);
                if (type == Constants.FixtureType.Decoration)
                    PlayerGlobals.Instance.SetSeenDecor(total2);
            }
            if (total3 > PlayerGlobals.Instance.GetSeenSpecial())
            {
                _newSprite3.gameObject.SetActive(true);
                if (type == Constants.FixtureType.None)
                    PlayerGlobals.Instance.SetSeenSpecial(total3);
            }

        }
        else
        {
            foreach (ShelfStruct item in PlayerGlobals.Instance.GetShelvesInStorage())
            {
                // A stored entry not flagged as in storage is logged as an error and left out.
                if (item.isInStorage == false)
                {
                    HelperGlobals.Instance.SendMessage(string.Format("ShelfStruct [{0}] object not marked as in storage", item.shelfId), Constants.DebugType.Error);
                    continue;
                }
                data = DataGlobals.Instance.GetFixtureById(item.shelfId);

                //Don't show if not same world
                if (data.GetAllowedWorld() != Constants.World.None && data.GetAllowedWorld() != PlayerGlobals.Instance.GetCurrentWorld())
                    continue;

                temp = NGUITools.AddChild(_table.gameObject, BuildItem);
                ButtonObjectBuildItem t = temp.GetComponent<ButtonObjectBuildItem>();
                // Stored fixtures keep their level and durability and open OnClickOwned, so no
                // gold is charged.
                t.Initialize(item.shelfId, item.shelfLevel, data.name, item.durability, data.sprite, Constants.RewardCategory.Fixture, OnClickOwned);
            }
        }
        // The scroll position is reset and the table is laid out again after the rows change.
        _panelBuild.ResetPosition();
        _table.repositionNow = true;
    }


    public void OnHoverBuild(string id, int lvl, bool show)
    {
        FixtureData data = DataGlobals.Instance.GetFixtureById(id);

        int baseCost = data.GetCost();
        // The detail cost is green, with an asterisk after it when upgrades change the price.
        string costColor = string.Format("[00cc00]{0:n0}[-]", baseCost.ToString());
        if (PlayerGlobals.Instance.GetUpdatedFixtureCost(data.GetCost()) != data.GetCost())
        {
            costColor = string.Format("[00cc00]{0:n0}*[-]", baseCost);
        }

        _buttonFocus.Initialize(id, data.name, 1.0f, costColor, data.sprite, Constants.RewardCategory.Fixture, null);
        _buttonFocus.SetDescription(data.desc);

        _effectsLabel.text = string.Format("[e68f8f]Fixture Effects[-]:");
        SkillData skillData;
        // Effect ids without skill data are logged and skipped.
        foreach (string item in data.GetEffects())
        {
            skillData = DataGlobals.Instance.GetSkillData(item);
            if (skillData == null)
            {
                HelperGlobals.Instance.SendMessage(string.Format("Skill id {0} is invalid", item), Constants.DebugType.Message);
                continue;
            }
            _effectsLabel.text += string.Format("\n  [efccad]{0}[-]\n  -{1}", skillData.name, skillData.desc);
        }

        if (lvl > 1)
            _effectsLabel.text += string.Format("\n[e68f8f]Completed Upgrades[-]:");

        // Upgrade i sits at index i - 1. Levels below lvl are listed as completed, and levels from
        // lvl up to the upgrade count as available; for example lvl 2 with 3 upgrades gives
        // completed Lv.1, then available Lv.2 and Lv.3.
        for (int i = 1; i < lvl; i++)
        {
            skillData = DataGlobals.Instance.GetSkillData(data.GetUpgrades()[i - 1]);
            _effectsLabel.text += string.Format("\n  [f7ec1f]Lv.{0}[-] [efccad]{1}[-]\n  -{2}", i, skillData.name, skillData.desc);
        }
        for (int i = lvl; i < data.GetUpgrades().Count + 1; i++)
        {

            // The available header is added just before the first available upgrade, so it is left
            // out when lvl exceeds the upgrade count.
            if (i == (lvl))
                _effectsLabel.text += string.Format("\n[e68f8f]Available Upgrades[-]:");
            skillData = DataGlobals.Instance.GetSkillData(data.GetUpgrades()[i - 1]);
            if (skillData != null)
                _effectsLabel.text += string.Format("\n  [f7ec1f]Lv.{0}[-] [efccad]{1}[-]\n  -{2}", i, skillData.name, skillData.desc);
        }

        // The aura section is added only when the fixture has reach entries, one key and value
        // pair each.
        if (data.GetEffectReach().Count > 0)
        {
            _effectsLabel.text += string.Format("\n[e68f8f]Aura Reach[-]: ");

            foreach (KeyValuePair<string, int> item in data.GetEffectReach())
            {
                _effectsLabel.text += string.Format(" {0}-[f7ec1f]{1}[-] ", item.Key, item.Value);
            }
        }

        // The show flag lets the same call refresh the text while hiding the preview.
        _buttonFocus.gameObject.SetActive(show);
        _panelInfo.GetComponent<UIScrollView>().ResetPosition();
    }

    private void OnClickId(string id, int level, float dur)
    {
        FixtureData data = DataGlobals.Instance.GetFixtureById(id);

        // The updated cost is the one charged, not the base cost shown on the row.
        if (PlayerGlobals.Instance.SubtractGold(PlayerGlobals.Instance.GetUpdatedFixtureCost(data.GetCost())))
        {
            GuiGlobals.Instance.CreateNewFixture(id);
            GuiGlobals.Instance.ShowBuildOverlap(true);
            Close();
        }
        else {
            // When there is not enough gold, the build phase ends and a message is shown; the menu
            // itself is not closed here.
            GuiGlobals.Instance.EndBuildPhase();
            GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(");
        }
    }

    private void OnClickOwned(string id, int level, float dur)
    {
        GuiGlobals.Instance.CreateFixtureFromStorage(id, level, dur);
        GuiGlobals.Instance.ShowBuildOverlap(true);
        Close();
    }


    public override void _OnBack()
    {
        // Back closes every window and ends the build phase rather than only stepping back one
        // window.
        GuiGlobals.Instance.CloseAllWindows();
        GuiGlobals.Instance.EndBuildPhase();
        Close();
    }

    public override void _OnClose()
    {
        // Badges are cleared on close and lit again by the next populate if a count is still above
        // the seen one.
        _newSprite1.gameObject.SetActive(false);
        _newSprite2.gameObject.SetActive(false);
        _newSprite3.gameObject.SetActive(false);
        GuiGlobals.Instance.RemoveFromStack(this);
        base._OnClose();
    }
}
