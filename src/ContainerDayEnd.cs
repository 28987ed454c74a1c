/*
 * Builds and runs the end-of-day report window. When it opens, it lists the session's sales, debt
 * and next loan payment, and finds affinity characters who could become managers. It also pays out
 * profit, tips and found items from other managed worlds, and decides which buttons to show.
 * _thisSummary and _otherSummary hold the two report texts, and the summary button swaps between
 * them. _availableClasses is filled in _OnOpen and read again in _OnBack. Leaving the window goes
 * through Close, whose _OnClose resets the session and dayPass. After that, _OnBack sends the
 * player to manager recruiting, a villager quest, or out of the shop scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//------------------------------------------------------------------------------
// ContainerDayEnd

public class ContainerDayEnd : BaseWindow
{
    private UIButton _nextDay;
    private UIButton _expand;
    private UIScrollView _scrollview;
    /// <summary>
    /// Label inside the scroll view that shows whichever summary is active.
    /// </summary>
    private UILabel _text;
    /// <summary>
    /// Cost label under the expand button; _OnOpen also uses it for "Payment Due" and "Incoming
    /// Mission".
    /// </summary>
    private UILabel _cost;
    /// <summary>
    /// Parent of the managed-shops profit area; _OnOpen shows it only when other shops were
    /// reported.
    /// </summary>
    private Transform _profitTransform;
    private UILabel _profit;
    private UIButton _buttonSummary;
    /// <summary>
    /// Its text doubles as the toggle state: it names the report the button will switch to, not the
    /// one on screen.
    /// </summary>
    private UILabel _buttonSummaryLabel;
    /// <summary>
    /// Ids of affinity characters found by _OnOpen who may be offered as managers, capped at four;
    /// a non-empty list hides the next-day and expand buttons and redirects _OnBack.
    /// </summary>
    private List<string> _availableClasses;

    private const string OTHER_SHOPS = "Managed Shops Report";
    private const string CURRENT_SHOP = "Current Shop Report";

    /// <summary>
    /// Report for the current shop, set in _OnOpen and shown first.
    /// </summary>
    private string _thisSummary;
    /// <summary>
    /// Managed-shops report; it stays empty when the profit section is skipped.
    /// </summary>
    private string _otherSummary;

    /// <summary>
    /// Cleared by BypassDayPass for one report and set back to true in _OnClose. While false, the
    /// report says no day passed and the managed-shop payout is skipped.
    /// </summary>
    private bool dayPass = true;
    public ContainerDayEnd()
    {
    }


    public override void _OnAwake()
    {
        base._OnAwake();

        _scrollview = transform.Find("Panel_DayEndScrollview").GetComponent<UIScrollView>();
        _text = _scrollview.transform.Find("Text").GetComponent<UILabel>();

        _nextDay = transform.Find("RestartButton").GetComponent<UIButton>();
        EventDelegate.Add(_nextDay.onClick, _StartNewDay);

        _expand = transform.Find("ExpandButton").GetComponent<UIButton>();
        EventDelegate.Add(_expand.onClick, _OnExpandClick);
        _cost = _expand.transform.Find("Cost/Label").GetComponent<UILabel>();

        _profitTransform = transform.Find("Profit");
        _profit = _profitTransform.Find("Amount").GetComponent<UILabel>();
        _buttonSummary = _profitTransform.Find("ButtonOther").GetComponent<UIButton>();
        EventDelegate.Add(_buttonSummary.onClick, _OnSummaryClick);
        _buttonSummaryLabel = _buttonSummary.transform.Find("Label").GetComponent<UILabel>();
        _buttonSummaryLabel.text = OTHER_SHOPS;

        _availableClasses = new List<string>();
    }

    private void _OnSummaryClick()
    {
        // The label reads OTHER_SHOPS while the current-shop report is on screen, so a click shows
        // the other report and relabels the button to point back.
        if (_buttonSummaryLabel.text == OTHER_SHOPS)
        {
            // Scroll position is reset both before and after replacing the text so the new text
            // starts at the top.
            _scrollview.ResetPosition();
            _buttonSummaryLabel.text = CURRENT_SHOP;
            _text.text = _otherSummary;
            _scrollview.ResetPosition();
        }
        else
        {
            _scrollview.ResetPosition();
            _buttonSummaryLabel.text = OTHER_SHOPS;
            _text.text = _thisSummary;
            _scrollview.ResetPosition();
        }
    }

    private void _StartNewDay()
    {
        // The world is stopped before any affinity message or event is handled and before the
        // window closes.
        GuiGlobals.Instance.StopWorld(true, true);
        if (PlayerGlobals.Instance.GetGameMode() != Constants.GameMode.Triathlon)
        {
            // Affinity events only apply when crystal info is unlocked, the queen's quest is not
            // finished, and fewer than 10 affinity_crystal00 are stored.
            if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.affinity_crystal_info) && 
                !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.finish_queens_quest) && 
                PlayerGlobals.Instance.GetStoredItemQuantity("affinity_crystal00") < 10)
            {
                if (PlayerGlobals.Instance.GetGameMode() != Constants.GameMode.Triathlon
                    && GuiGlobals.Instance.GetMode() != Constants.MenuButton.Contest)
                {
                    // A mission is offered on Monday only when no affinity event is running. On
                    // Friday, a running event (non-null key) is evaluated instead.
                    if (PlayerGlobals.Instance.IsItMonday() && PlayerGlobals.Instance.GetAffinityEventKey() == null)
                    {
                        GuiGlobals.Instance.ShowMissionOptionMessage(true);
                    }
                    else if (PlayerGlobals.Instance.IsItFriday() && PlayerGlobals.Instance.GetAffinityEventKey() != null)
                    {
                        PlayerGlobals.Instance.EvaluateAffinityEvent();
                    }
                }
            }
        }
        // Close runs _OnClose, which resets the session and dayPass.
        Close();
    }

    private void _OnExpandClick()
    {
        // Gold is checked first, so a player who cannot pay never sees the timing message.
        if (!PlayerGlobals.Instance.HasEnoughGold(PlayerGlobals.Instance.GetExpansionCost()))
        {
            GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(");
            return;
        }
        // Expansion is refused if a time-frame event falls within the expansion delay. It is also
        // refused on a Monday while the spaceship mission is pending: spaceship info unlocked and
        // queen's quest unfinished. _OnOpen uses the same Monday test for its "Incoming Mission"
        // label.
        if (GuiGlobals.Instance.CheckTimeFrameEvents(PlayerGlobals.Instance.GetExpansionDelay())
            || (PlayerGlobals.Instance.IsItMonday() 
            && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_spaceship_info) 
            && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.finish_queens_quest)))
        {
            GuiGlobals.Instance.ShowSimpleMessage("You cannot do expansion at this time");
            return;
        }
        // Pluralizes the unit for the dialog: a delay of 1 gives "1 day", a delay of 3 gives "3
        // days".
        string dayStr = (PlayerGlobals.Instance.GetExpansionDelay() == 1) ? "day" : "days";
        string message = string.Format("You are about to expand your shop for [B7FFC1]{0:n0} Gold[-]. "+
            "This will take [E68F8F]{1} {2}[-] to complete. Would you like to proceed?", 
            PlayerGlobals.Instance.GetExpansionCost(), PlayerGlobals.Instance.GetExpansionDelay(), dayStr);
        // Nothing is charged here; _DoExpansion runs only if the player confirms the dialog.
        GuiGlobals.Instance.ShowSimpleOptionMessage(message, true, _DoExpansion);
    }

    private void _DoExpansion()
    {
        // Gold is subtracted using the cost read at confirm time, then the shop is expanded and
        // the window closed.
        PlayerGlobals.Instance.SubtractGold(PlayerGlobals.Instance.GetExpansionCost());
        GuiGlobals.Instance.ExpandShop();
        Close();
    }

    public void BypassDayPass()
    {
        // Affects only the next report, because _OnClose sets dayPass back to true.
        dayPass = false;
    }

    public override void _OnOpen()
    {
        // Both summaries and the manager candidate list are cleared so nothing carries over from
        // the previous report.
        _thisSummary = string.Empty;
        _otherSummary = string.Empty;

        _availableClasses.Clear();
        _scrollview.ResetPosition();

        string output = "[ff9900]~End of Day Report~[-]\n";
        int totalIncome = 0;
        // Each sold item adds a line and its price to the total. With sales of 120 and 80, the
        // total shown is 200.
        foreach (SessionItemStruct resultItem in PlayerGlobals.Instance.GetSessionResults())
        {
            output += string.Format("[ffcc66]{0}[-] sold for [86ACBF]{1:n0}[-]\n", resultItem.Name, resultItem.SoldPrice);
            totalIncome += resultItem.SoldPrice;
        }

        if (dayPass)
        {
            output += string.Format("---------------\nToday's Earnings: [B7FFC1]{0:n0}[-]\n", totalIncome);
        }
        else
        {
            output += string.Format("\n[B2A495](No days have passed since you did not start selling)[-]\n\n", totalIncome);
        }

        // The payment section runs only while debt remains; otherwise the owed amount is reset to
        // 0.
        if (PlayerGlobals.Instance.GetOwedAmount() > 0)
        {
            output += string.Format("Remaining Debt: [ffcc66]{0:n0}[-]\n", PlayerGlobals.Instance.GetOwedAmount());

            int currPayment = 0;
            int week = PlayerGlobals.Instance.GetCurrentWeek();
            int nextWeek = week + 1;
            int weekUsing = week;
            // On game day 6 the next week's loan-curve entry is used. For example, week 3 on day 6
            // reads index 4.
            if (PlayerGlobals.Instance.GetGameTime().Day == 6)
            {
                weekUsing = nextWeek;
            }
            
            // An index past the end of the loan curve gives no payment line, and UpdateOwed is not
            // called in that case.
            if (weekUsing < DataGlobals.Instance.GetLoanCurve().Count)
            {
                currPayment = DataGlobals.Instance.GetLoanCurve()[weekUsing];
                if (PlayerGlobals.Instance.GetGameMode() == Constants.GameMode.Easy)
                {
                    // Integer halving on Easy mode: 1500 becomes 750, and 1501 also becomes 750.
                    currPayment = currPayment / 2;
                }
                if (currPayment > 0)
                {
                    // If today's event is the payment event, the week is marked paid and the owed
                    // amount set to 0; otherwise the payment amount is shown and recorded as owed.
                    if (GuiGlobals.Instance.GetTodaysEvent() != null && 
                        GuiGlobals.Instance.GetTodaysEvent().EventType == Constants.EventCategory.Payment)
                    {
                        output += "\nThis week's payment is DONE!";
                        GuiGlobals.Instance.UpdateOwed(0);
                    }
                    else
                    {
                        output += string.Format("\nYour next payment of [ffcc33]{0:n0}[-]G is due at the end the week", currPayment);
                        GuiGlobals.Instance.UpdateOwed(currPayment);
                    }
                }
            }
        }
        else
        {
            GuiGlobals.Instance.UpdateOwed(0);
        }

        if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Manage_Shops))
        {
            CharacterData npc_data;
            foreach (string charId in PlayerGlobals.Instance.GetUnlockedClasses())
            {
                npc_data = DataGlobals.Instance.GetCharacterDataById(charId);
                // A character qualifies when affinity is above 1, they are not already a manager,
                // and fewer than four candidates have been found. Characters with an excluded
                // class are skipped before being added, so they never use up one of the four
                // places.
                if (PlayerGlobals.Instance.GetAffinityPoints(charId) > 1f &&
                    !PlayerGlobals.Instance.IsManagerUnlocked(charId) && _availableClasses.Count < 4)
                {  
                    // Disallow only a few affinity characters from being managers
                    if (npc_data.hero_class == Constants.HeroClass.Merchant ||
                        npc_data.hero_class == Constants.HeroClass.Blacksmith ||
                        npc_data.hero_class == Constants.HeroClass.Actor ||
                        npc_data.hero_class == Constants.HeroClass.Actress ||
                        npc_data.hero_class == Constants.HeroClass.Noble ||
                        npc_data.hero_class == Constants.HeroClass.Critic ||
                        npc_data.hero_class == Constants.HeroClass.King ||
                        npc_data.hero_class == Constants.HeroClass.Queen ||
                        npc_data.hero_class == Constants.HeroClass.Plebian ||
                        npc_data.hero_class == Constants.HeroClass.Crier ||
                        npc_data.hero_class == Constants.HeroClass.Pollster)
                    {
                        continue;
                    }
                    _availableClasses.Add(charId);
                }
            }
        }
        

        // The current-shop report is stored and shown before the managed-shops section adds to
        // _otherSummary.
        _thisSummary = output;
        _text.text = _thisSummary;

        //EXPANSION
        if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Sell_10_Items) && GuiGlobals.Instance.GetCurrentWorldLevel() < 12)
        {
               // The expand button is shown here, but later checks in this method can hide it
               // again.
               _expand.gameObject.SetActive(true);
            // The button is enabled when no time-frame event falls inside the expansion delay, or
            // when nothing is owed; otherwise it reads "Payment Due".
            if (!GuiGlobals.Instance.CheckTimeFrameEvents(PlayerGlobals.Instance.GetExpansionDelay())
                || PlayerGlobals.Instance.GetOwedAmount() <= 0)
            {
                   _cost.text = string.Format("Cost: {0:n0}", PlayerGlobals.Instance.GetExpansionCost());
                   _expand.isEnabled = true;
            }
            else
            {
                   _cost.text = string.Format("Payment Due", PlayerGlobals.Instance.GetExpansionCost());
                   _expand.isEnabled = false;
            }
            
            // The Monday spaceship-mission check runs last, so it overrides either label above.
            if(PlayerGlobals.Instance.IsItMonday() 
                && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_spaceship_info) 
                    && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.finish_queens_quest))
            {
                _cost.text = string.Format("Incoming Mission", PlayerGlobals.Instance.GetExpansionCost());
                   _expand.isEnabled = false;
            }
        }
        else
        {
               _expand.gameObject.SetActive(false);
        }

        // Check all other worlds for profit
        if (dayPass && PlayerGlobals.Instance.GetAllTheWorlds().Count > 1 && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Manage_Shops)) // more than just this world exists
        {
            // Managed-shop payout runs only on a real day pass, when more than one world exists
            // and Manage_Shops is unlocked.
            _profitTransform.gameObject.SetActive(true);

            _otherSummary = "[ff9900]~Managed Shops Report~[-]\n";
            int profit = 0;
            int totalProfit = 0;
            CharacterData managerData;
            SkillData sellableSkill;
            // Reused for every world and cleared at the top of each pass. After the loop it holds
            // only what the last world in the list produced, and that count is what the profit
            // label reports.
            Dictionary<string, int> droppableItems = new Dictionary<string, int>(); // id, quantity
            foreach (WorldDataObject metaWorld in PlayerGlobals.Instance.GetAllTheWorlds())
            {
                profit = 0;
                droppableItems.Clear();
                // Only worlds other than the current one that have a manager produce earnings and
                // a report section.
                if (metaWorld.worldId != PlayerGlobals.Instance.GetCurrentWorld() && metaWorld.manager != null)
                {
                    managerData = DataGlobals.Instance.GetCharacterDataById(metaWorld.manager);
                    _otherSummary += string.Format("\n[E68F8FFF]{0}[-] ({1})\nManaged by [F2D8CD]{2}[-]\n", 
                                                   metaWorld.displayName, 
                                                   DataGlobals.Instance.GetWorldDataById(metaWorld.worldId).name,
                                                   managerData.name);

                    List<string> itemSoldIds = new List<string>();
                    // itemSoldIds is filled through the ref argument and later tallied per item
                    // id.
                    profit = PlayerGlobals.Instance.GetProfitFromWorld(metaWorld.worldId, ref itemSoldIds);
                    _otherSummary += string.Format("Earnings: [B8FFC1]{0:n0}[-] Gold\n", profit);
                    totalProfit += profit;

                    // CHANCE TO GET OTHER THINGS
                    sellableSkill = DataGlobals.Instance.GetSkillData(managerData.GetSellSkill());
                    if (sellableSkill.category == "get_extra_stuff")
                    {
                        // A "money" skill adds a random tip to the total, but not to that world's
                        // Earnings line.
                        if (sellableSkill.GetVariables()[0] == "money")
                        {
                            _otherSummary += ((int)managerData.gender == 0) ? "His " : "Her ";
                            // Unity's integer Random.Range excludes the maximum, so world level 3
                            // gives a tip from 100 to 1499.
                            int tip = UnityEngine.Random.Range(100, 500 * metaWorld.worldLevel);
                            totalProfit += tip;
                            _otherSummary += string.Format("skill earned you extra tips! You received an additional [FFD035]{0} G[-]", tip);
                        }
                        else
                        {
                            // The item count drawn is 0 to level*6 inclusive. For example, world
                            // level 2 gives 0 to 12.
                            droppableItems = PlayerGlobals.Instance.GetDroppablesByCategory(
                                sellableSkill.GetVariables()[0],
                                UnityEngine.Random.Range(0, metaWorld.worldLevel * 6 + 1));
                            if (droppableItems.Count > 0)
                            {
                                // Summarize fetched items
                                Dictionary<string, int> distinctItems = new Dictionary<string, int>();
                                // Counts repeats of each sold id. For example, sold ids [a, b, a]
                                // become a x2 and b x1.
                                foreach (string itemId in itemSoldIds)
                                {
                                    if (!distinctItems.ContainsKey(itemId))
                                    {
                                        distinctItems.Add(itemId, 0);
                                    }
                                    distinctItems[itemId]++; // add one per item
                                }
                                int itemCount = 0;
                                foreach (KeyValuePair<string, int> keyValue in distinctItems)
                                {
                                    // The first entry starts the "Sold Items" line, and the rest
                                    // follow after commas.
                                    if (itemCount == 0)
                                    {
                                        _otherSummary += string.Format("\n[B8FFC1]Sold Items[-]: x{0} [E68F8F]{1}[-]", keyValue.Value, keyValue.Key);
                                    } else
                                    {
                                        _otherSummary += string.Format(", x{0} [E68F8F]{1}[-]", keyValue.Value, keyValue.Key);
                                    }
                                    ++itemCount;
                                }
                                _otherSummary += "\n";

                                _otherSummary += ((int)managerData.gender == 0) ? "He " : "She ";
                                _otherSummary += string.Format("also found you some extra items! You received: ");
                                foreach (KeyValuePair<string, int> keyValue in droppableItems)
                                {
                                    // Add to inventory
                                    PlayerGlobals.Instance.AddItemToStorage(keyValue.Key, keyValue.Value);
                                    // Each found item goes into storage as it is listed.
                                    _otherSummary += string.Format("\n  x[E68F8F]{0}[-] [FFD035]{1}[-]", keyValue.Value, DataGlobals.Instance.GetEquipmentById(keyValue.Key).name);
                                }
                            }

                            // Managers also do some exploration
                            PlayerGlobals.Instance.AddExplorationPoints(1);
                        }
                    }
                    
                    _otherSummary += "\n";
                }

                // Runs once for every world in the list, including the current world and unmanaged
                // ones.
                PlayerGlobals.Instance.AddPopularityPoints(1); 

            }
            // Gold is added and the sound played only when the total is positive; otherwise the
            // report shows a hint about assigning managers.
            if (totalProfit <= 0)
            {
                _otherSummary += "If you assign a manager, a detailed report of your earnings from other (managed) shops appear here";
            }
            else
            {
                PlayerGlobals.Instance.AddGold(totalProfit);
                GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.KACHING);
            }
            _profit.text = string.Format("[B8FFC1]{0:n0} G[-]", totalProfit);
            if (droppableItems.Count > 0)
            {
                // Adds "ITEM", or "ITEMS" when there is more than one.
                _profit.text += string.Format("\n+[FFD035]{0}[-] ITEM", droppableItems.Count);
                if (droppableItems.Count > 1)
                {
                    _profit.text += "S";
                }
            }
        }

        // recruiting heroes screens
        if (_availableClasses.Count > 0)
        {
            _expand.gameObject.SetActive(false);
            _nextDay.gameObject.SetActive(false);
        }
        else
        {
            _nextDay.gameObject.SetActive(true);
        }

        if (_availableClasses.Count <= 0)
        {
            _expand.gameObject.SetActive(true);
        }

        // With no candidates and no time-frame event at offset 0 or 1, quest gating may hide both
        // buttons. The same conditions in _OnBack send the player to the matching villager.
        if (_availableClasses.Count <= 0
            && !GuiGlobals.Instance.CheckTimeFrameEvents(1)
            && !GuiGlobals.Instance.CheckTimeFrameEvents(0))
        {
            if (GuiGlobals.Instance.GetCurrentWorldLevel() > 2 && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_restaurant))
            {
                //Keeps the player from entering an infinite money loop before unlocking a new character
                _expand.gameObject.SetActive(false);
                _nextDay.gameObject.SetActive(false);
            }
            // Second Major Quest
            else if (GuiGlobals.Instance.GetCurrentWorldLevel() > 5 && 
                !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_boutique) && 
                PlayerGlobals.Instance.HasSeenTutorial("open_restaurant"))
            {
                //Keeps the player from entering an infinite money loop before unlocking boutique
                _expand.gameObject.SetActive(false);
                _nextDay.gameObject.SetActive(false);
            }
        }
        else if (_availableClasses.Count > 0)
        {
            _nextDay.gameObject.SetActive(false);
        }
        else
        {
            _nextDay.gameObject.SetActive(true);
        }

        // hide expansion if quest is not met
        if (!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Sell_10_Items) || GuiGlobals.Instance.GetCurrentWorldLevel() >= 12)
        {
            _expand.gameObject.SetActive(false);
        }

        GuiGlobals.Instance.DisableWorldMapButton();

        GuiGlobals.Instance.HideUIForPuzzle();

        // base._OnOpen runs after all report text and button states are set.
        base._OnOpen();
    }

    public override void _OnClose()
    {
        // Resets the bypass so it affects only the report that was just shown.
        dayPass = true;
        PlayerGlobals.Instance.DoEndDayDisplayStuff();
        // The session is reset only after the report has read GetSessionResults in _OnOpen.
        PlayerGlobals.Instance.ResetSession();

        base._OnClose();
    }

    public override void _OnBack()
    {
        // Closes first, so _OnClose resets the session before the player is routed anywhere.
        Close();

        // Manager recruiting takes priority over the quest checks and the normal exit.
        if (_availableClasses.Count > 0)
        {
            GuiGlobals.Instance.SuspendWorldForManagers(_availableClasses);
            return;
        }
        // These checks match the gating in _OnOpen: first the restaurant quest after world level
        // 2, then the boutique quest after level 5 once the open_restaurant tutorial was seen.
        if (!GuiGlobals.Instance.CheckTimeFrameEvents(1)
            && !GuiGlobals.Instance.CheckTimeFrameEvents(0))
        {
            if (GuiGlobals.Instance.GetCurrentWorldLevel() > 2
                && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_restaurant))
            {
                //First Major Quest
                GuiGlobals.Instance.SuspendWorldForVillagers("blacksmith01");
                return;
            }
            if (GuiGlobals.Instance.GetCurrentWorldLevel() > 5
                && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_boutique)
                && PlayerGlobals.Instance.HasSeenTutorial("open_restaurant"))
            {
                //Second Major Quest
                GuiGlobals.Instance.SuspendWorldForVillagers("merchant01");
                return;
            }
        }
        // The normal exit when no recruiting or quest applies: clear the menu mode and remove the
        // shop scene.
        GuiGlobals.Instance.SetMode(Constants.MenuButton.None);
        GuiGlobals.Instance.KillShopScene();
    }
}
