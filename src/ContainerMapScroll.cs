using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// World map listing towns, dungeons and park with new-content markers, tutorial hints and the
/// week's loan payment.
/// </summary>
public class ContainerMapScroll : BaseWindow
{
    protected List<ButtonTown> _listTowns;

    protected UIScrollView _scrollView;
    protected Transform _worldMap;
    protected ButtonTownMap _townMapPanel;
    protected UISprite _townMapGraphic;

    private int _currentTownIndex;

    public override void _OnAwake()
    {
        _listTowns = new List<ButtonTown>();

        _scrollView = transform.Find("Panel_Mapscroll").GetComponent<UIScrollView>();
        _worldMap = _scrollView.transform.Find("WorldMap");
        _townMapPanel = transform.Find("Panel_TownMap").GetComponent<ButtonTownMap>();
        _townMapGraphic = _townMapPanel.transform.Find("Graphic").GetComponent<UISprite>();

        base._OnAwake();
    }

    public override void _OnStart()
    {
        base._OnStart();
    }

    public override void _OnOpen()
    {
        base._OnOpen();

        // Each world id is matched to a child of the map with the same name; worlds without one
        // are skipped.
        foreach (KeyValuePair<string, WorldData> kvp in DataGlobals.Instance.GetWorlds())
        {
            Transform t = _worldMap.Find(kvp.Key);
            WorldData data = kvp.Value;

            if (t != null)
            {
                if (PlayerGlobals.Instance.IsWorldUnlocked(kvp.Key))
                {
                    ButtonTown town = t.GetComponent<ButtonTown>();
                    town.UpdateInformation(data.name, data.desc, data.sprite, data.category, OnClickTown);
                    // Adds every time the map opens and is never cleared, so a town can appear in
                    // this list more than once.
                    _listTowns.Insert(_listTowns.Count, town);

                    PlayerGlobals.Instance.AddUnlockedClasses(data.GetAllCustomers());

                    t.gameObject.SetActive(true);

                    // A location not yet visited is marked new, and only "forest00" has a tutorial
                    // hint.
                    if (!PlayerGlobals.Instance.HasSeenTutorial(kvp.Key))
                    {
                        town.SetNew(true);

                        string tutMessage = kvp.Key;

                        switch (kvp.Key)
                        {
                            case "forest00":
                                tutMessage = "You ended up in some generic world map!\nClick on where the [B7FFC1]arrow[-] is pointing to to enter the Forest Area";

                                break;
                            default:
                                tutMessage = string.Empty;

                                break;
                        }

                        if (tutMessage != string.Empty && GuiGlobals.Instance.IsTutorialOn())
                        {
                            _ShowMessageOverlayDelay(tutMessage);
                        }
                    }
                    else if (data.category == "dungeon" || data.category == "cave")
                    {
                        bool unBeatenDungeons = false;

                        foreach (string dungeon in data.GetDungeons())
                        {
                            if (!PlayerGlobals.Instance.HasBeatenDungeon(dungeon) &&
                                PlayerGlobals.Instance.IsQuestUnlocked(DataGlobals.Instance.GetDungeonDataById(dungeon).unlock))
                            {
                                unBeatenDungeons = true;
                                break;
                            }
                        }

                        town.SetNew(unBeatenDungeons);
                    }
                    else if (data.category == "park")
                    {
                        // The park stays hidden until its shop_unlock quest is done; it is then
                        // marked new while one of the listed quest stages is pending.
                        if (PlayerGlobals.Instance.IsQuestUnlocked(data.shop_unlock))
                        {
                            if (!PlayerGlobals.Instance.HasSeenTutorial("park00") && GuiGlobals.Instance.IsTutorialOn())
                            {
                                _ShowMessageOverlayDelay("You've made a friend! The Common Park is now accessible. Click on the park icon and hang out with someone to learn more about them!");
                                // The park hint is recorded as seen right away so it shows only
                                // once.
                                PlayerGlobals.Instance.CompleteTutorial("park00");
                                town.SetNew(true);
                            }
                            else if ((PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_King) && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.finish_kings_quest) && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_crystal_info)) ||
                                    (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.obtain_crystal_4) && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.finish_kings_quest)) ||
                                    (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Queen) && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_spaceship_info)) ||
                                    (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.affinity_crystal_info) && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.finish_queens_quest) && PlayerGlobals.Instance.GetStoredItemQuantity("affinity_crystal00") >= 10))
                            {
                                town.SetNew(true);
                            }
                            else
                            {
                                town.SetNew(false);
                            }
                        }
                        else
                        {
                            t.gameObject.SetActive(false);
                        }
                    }
                    else if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.finish_queens_quest) && PlayerGlobals.Instance.Unlock(Constants.UnlockId.saw_credits, null))
                    {
                        town.SetNew(false);
                        GuiGlobals.Instance.ShowLessSimpleMessage("You finished the game!\nThe Merchant's Store can now sell locked bags, recipes, and other new stuff", "village00", "A Thing Happened!", true, null);
                    }
                    else
                    {
                        town.SetNew(false);
                    }

                    // The first-shop tip chains into the calendar tip when it is closed.
                    if (data.category == "shop" && !PlayerGlobals.Instance.HasSeenFirstDungeonTutorial() &&
                        GuiGlobals.Instance.IsTutorialOn() && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Purchase_First_Shop))
                    {
                        GuiGlobals.Instance.ShowLessSimpleMessage(
                            "You've unlocked a town! You can purchase a shopfront in towns to start selling your wares.\nTo get more items, you can visit available dungeons. Visiting a dungeon takes up one day.", 
                            "village00",
                            "Shop Information", 
                            true,
                            _ShowCalendarTip);
                    }
                }
                else if (data.prerequisite != null)
                {
                    WorldData parentQuest = DataGlobals.Instance.GetWorldDataById(data.prerequisite);

                    // A locked location is shown only once its prerequisite world's quest is done;
                    // its label is its shop_unlock description when set, otherwise its unlock
                    // description.
                    if (PlayerGlobals.Instance.IsQuestUnlocked(parentQuest.unlock))
                    {
                        UnlockData unlock = DataGlobals.Instance.GetUnlockData(data.unlock);

                        if (unlock == null)
                        {
                            // Returns from _OnOpen entirely, skipping the remaining worlds and the
                            // loan display.
                            return;
                        }

                        string label = unlock.desc;

                        if (data.shop_unlock != Constants.UnlockId.None)
                        {
                            label = DataGlobals.Instance.GetUnlockData(data.shop_unlock).desc;
                        }

                        ButtonTown town = t.GetComponent<ButtonTown>();
                        town.UpdateInformation(data.name, label, data.sprite, data.category, OnClickLocked);
                        town.SetLocked(true);
                    }
                    else
                    {
                        t.gameObject.SetActive(false);
                    }
                }
                else
                {
                    t.gameObject.SetActive(false);
                }
            }
        }

        PlayerGlobals.Instance.TriggerSpecialEventText();

        int week = PlayerGlobals.Instance.GetCurrentWeek();

        // The payment is taken from the loan curve by week and halved in Easy mode, e.g. 301
        // becomes 150; past the curve's end or with nothing owed it shows 0.
        if (week < DataGlobals.Instance.GetLoanCurve().Count && PlayerGlobals.Instance.GetOwedAmount() > 0)
        {
            int payment = DataGlobals.Instance.GetLoanCurve()[week];

            if (PlayerGlobals.Instance.GetGameMode() == Constants.GameMode.Easy)
            {
                payment = payment / 2;
            }

            if (payment > 0)
            {
                // On a payment day the due amount shows as 0.
                if (GuiGlobals.Instance.GetTodaysEvent() != null && GuiGlobals.Instance.GetTodaysEvent().EventType == Constants.EventCategory.Payment)
                {
                    GuiGlobals.Instance.UpdateOwed(0);
                }
                else
                {
                    GuiGlobals.Instance.UpdateOwed(payment);
                }
            }
        }
        else
        {
            GuiGlobals.Instance.UpdateOwed(0);
        }

        // Outside Story mode an Ending event opens the town panel behind a black screen and runs
        // the shop-end sequence after the transition.
        if (PlayerGlobals.Instance.GetGameMode() != Constants.GameMode.Story)
        {
            if (GuiGlobals.Instance.GetTodaysEvent() != null && GuiGlobals.Instance.GetTodaysEvent().EventType == Constants.EventCategory.Ending)
            {
                GuiGlobals.Instance.ShowBlack();

                _townMapPanel.Open();
                GuiGlobals.Instance.ShowTransition3(_townMapPanel.LoadShopEnd);

            }
        }
    }

    public void CloseTownPanel()
    {
        _townMapPanel.ClosePrepare();
    }

    protected void _ShowMessageOverlayDelay(string str)
    {
        StartCoroutine(_ShowMessageOverlayDelayText(str));
    }

    private System.Collections.IEnumerator _ShowMessageOverlayDelayText(string str)
    {
        // Waits briefly so the overlay opens after the map has finished opening.
        yield return new WaitForSeconds(0.05f);

        GuiGlobals.Instance.ShowMessageOverlay(str, true, null, false);       
    }

    protected void _ShowCalendarTip()
    {
        StartCoroutine(_ShowCalendarTipDelay());
    }

    private System.Collections.IEnumerator _ShowCalendarTipDelay()
    {
        yield return new WaitForSeconds(0.05f);

        if (!PlayerGlobals.Instance.HasSeenCalendarTip() && PlayerGlobals.Instance.HasSeenFirstDungeonTutorial() &&
            GuiGlobals.Instance.IsTutorialOn() && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Purchase_First_Shop))
        {
            string s = "TIP: You can click on the date above to see upcoming events and plan accordingly. Be aware of payment deadlines!";

            if (PlayerGlobals.Instance.GetGameMode() == Constants.GameMode.Story)
            {
                s = "TIP: You can click on the date above to see upcoming events and plan accordingly. Be aware of payment..oh nvm.";
            }

            GuiGlobals.Instance.ShowLessSimpleMessage(s, "Tut_Calendar", "Calendar Information", true, null);
        }
    }

    public void OnClickTown(string id)
    {
        // Hides any open message overlay before the town panel opens.
        GuiGlobals.Instance.ShowMessageOverlay(string.Empty, false, null, false);

        WorldData data = DataGlobals.Instance.GetWorldDataById(id);
        PlayerGlobals.Instance.SetCurrentWorld(id);
        _townMapGraphic.spriteName = data.background_dungeon;

        // Outside Story mode, entering a dungeon in the week before a payment with too little gold
        // asks for confirmation first.
        if (GuiGlobals.Instance.CheckPaymentEvents(1) && data.category == "dungeon" &&
            !PlayerGlobals.Instance.HasEnoughGold(DataGlobals.Instance.GetDisplayWeekLoan()) && PlayerGlobals.Instance.GetGameMode() != Constants.GameMode.Story)
        {
            GuiGlobals.Instance.ShowSimpleOptionMessage(
                "Um..there is an upcoming payment, and your funds are kinda low..\nAre you sure you want to go into the dungeon?",
                "I FEAR NO DEBTOR",
                "Oops, I Forgot",
                true,
                _OpenTownPanel,
                _CloseTownPanel);
        }
        else
        {
            _OpenTownPanel();
        }
    }

    /// <summary>
    /// Closes the option dialog before opening the panel, whichever path led here.
    /// </summary>
    private void _OpenTownPanel()
    {
        _CloseTownPanel();

        _townMapPanel.Open();
    }

    private void _CloseTownPanel()
    {
        GuiGlobals.Instance.ShowSimpleOptionMessage(string.Empty, false, null, null);
    }

    public void UpdatePrepareBuffText()
    {
        if (_townMapPanel != null)
        {
            _townMapPanel.UpdatePrepareBuffText();
        }
    }

    public void UpdatePrepareBeltText()
    {
        if (_townMapPanel != null)
        {
            _townMapPanel.UpdatePrepareBeltText();
        }
    }

    public void AddCompanion(string id)
    {
        if (_townMapPanel != null)
        {
            _townMapPanel.AddCompanion(id);
        }
    }

    public void ForceFirstDungeon()
    {
        _townMapPanel.ForceFirstDungeon();
    }

    public string GetShopName()
    {
        return _townMapPanel.GetShopName();
    }

    public void OnClickLocked(string id)
    {
        WorldData data = DataGlobals.Instance.GetWorldDataById(id);
        Transform t = _worldMap.Find(id);
        ButtonTown town = t.GetComponent<ButtonTown>();
        // Clicking a locked location only closes its button.
        town.Close();
    }

    public override void _OnClose()
    {
        base._OnClose();
    }
}
