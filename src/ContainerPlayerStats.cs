/*
 * Fills the player stats panel with name, gold, level, four stats with positive bonuses appended,
 * a chapter-specific section, totals, a loan payment reminder and a random tip. On enable it
 * chooses which of the Chapter1 to Chapter3 children is visible, holding the chapter at 3 until
 * the queen's quest is unlocked. Start then calls SetupInfo, which is public so it can be called
 * again to refresh. The reminder also reports this week's owed amount to GuiGlobals.
 */
using System;
using UnityEngine;

public class ContainerPlayerStats : MonoBehaviour
{
    private UILabel _name;
    private UILabel _str;
    private UILabel _def;
    private UILabel _charm;
    private UILabel _gold;
    private UILabel _money;
    private UILabel _lvl;
    private int _currentChapter = 1;
    private Transform _chapterTransform;

    private UILabel _reminder;
    private UILabel _tip;
    private UILabel _bonuses1;
    private UILabel _bonuses2;
    private UILabel _bonuses3;

    private UILabel _affCrys;
	// Use this for initialization
    void Awake ()
    {
        // Every label is found by a fixed child path; the affinity crystal label sits under
        // Chapter3.
        _name = transform.Find("Name").GetComponent<UILabel>();
        _str = transform.Find("Strength").GetComponent<UILabel>();
        _def = transform.Find("Defense").GetComponent<UILabel>();
        _charm = transform.Find("Charm").GetComponent<UILabel>();
        _gold = transform.Find("Gold").GetComponent<UILabel>();
        _money = transform.Find("Money").GetComponent<UILabel>();
		_lvl = transform.Find ("Level").GetComponent<UILabel> ();
        _bonuses1 = transform.Find("Accents/Bonuses2/Label1").GetComponent<UILabel>();
        _bonuses2 = transform.Find("Accents/Bonuses2/Label2").GetComponent<UILabel>();
        _bonuses3 = transform.Find("Accents/Bonuses2/Label3").GetComponent<UILabel>();
        _affCrys = transform.Find("Chapter3/Accents/Sprite/Label").GetComponent<UILabel>();
        _reminder = transform.Find("Reminder").GetComponent<UILabel>();
        _tip = transform.Find("Tip").GetComponent<UILabel>();
    }

    /// <summary>
    /// Unity runs OnEnable before Start, so the chapter children are already toggled when the
    /// labels are first filled.
    /// </summary>
    void Start()
    {
        SetupInfo();
    }

    public void SetupInfo()
    {
        _name.text = PlayerGlobals.Instance.GetPlayerName();        
        _money.text = String.Format("[ffcc33]{0:n0}[-]G", PlayerGlobals.Instance.GetGold());
        _lvl.text = String.Format("Lv.{0}", PlayerGlobals.Instance.GetCharacterLevel());
        _str.text = String.Format("{0}", PlayerGlobals.Instance.GetStrBonus());
        // A bonus is appended in grey only when positive; for example, a weapon attack of 3 plus
        // an outfit strength of 2 gives "10 (+5)".
        if (PlayerGlobals.Instance.GetSelfWeaponAttack() + PlayerGlobals.Instance.GetStrBonusOutfit() > 0)
        {
            _str.text += String.Format(" [B2A495FF](+{0})[-]", PlayerGlobals.Instance.GetSelfWeaponAttack() + PlayerGlobals.Instance.GetStrBonusOutfit());
        }
        _def.text = String.Format("{0}", PlayerGlobals.Instance.GetDefBonus());
        if (PlayerGlobals.Instance.GetSelfArmorDefense() + PlayerGlobals.Instance.GetDefBonusOutfit() > 0)
        {
            _def.text += String.Format(" [B2A495FF](+{0})[-]", PlayerGlobals.Instance.GetSelfArmorDefense() + PlayerGlobals.Instance.GetDefBonusOutfit());
        }
        _charm.text = String.Format("{0}", PlayerGlobals.Instance.GetCharmBonus());
        if (PlayerGlobals.Instance.GetCharmBonusOutfit() > 0)
        {
            _charm.text += String.Format(" [B2A495FF](+{0})[-]", PlayerGlobals.Instance.GetCharmBonusOutfit());
        }
        _gold.text = String.Format("{0}", PlayerGlobals.Instance.GetGoldBonus());
        if (PlayerGlobals.Instance.GetGoldBonusOutfit() > 0)
        {
            _gold.text += String.Format(" [B2A495FF](+{0})[-]", PlayerGlobals.Instance.GetGoldBonusOutfit());
        }
        // Only chapters 1 and 3 fill extra labels; chapter 2 and any other value leave them
        // untouched.
        switch (PlayerGlobals.Instance.GetCurrentChapter())
        {
            case 3:
                _chapterTransform = transform.Find("Chapter" + _currentChapter.ToString());
                  // Shows the stored affinity crystals against a fixed goal of 10.
                  _affCrys.text = String.Format("You have: [B7FFC1]{0}[-]/{1}", PlayerGlobals.Instance.GetStoredItemAmount("affinity_crystal00"), 10);
                break;
            case 2:
                break;
            case 1:
                _chapterTransform = transform.Find("Chapter" + _currentChapter.ToString());
                _chapterTransform.Find("Loan").GetComponent<UILabel>().text = String.Format("{0:n0}", DataGlobals.Instance.GetStudentLoan());
                // Paid is the loan minus what is still owed: a loan of 10,000 with 4,000 owed
                // shows 6,000.
                _chapterTransform.Find("Paid").GetComponent<UILabel>().text = String.Format("{0:n0}", DataGlobals.Instance.GetStudentLoan() - PlayerGlobals.Instance.GetOwedAmount());
                _chapterTransform.Find("Debt").GetComponent<UILabel>().text = String.Format("{0:n0}", PlayerGlobals.Instance.GetOwedAmount());
                break;
        }

        _bonuses1.text = String.Format("[B2A495FF]Storefronts:[-] {0}", PlayerGlobals.Instance.GetAllTheWorlds().Count);
        _bonuses2.text = String.Format("[B2A495FF]Items Sold:[-] {0}", PlayerGlobals.Instance.GetTotalNumberSold());
        _bonuses3.text = String.Format("[B2A495FF]First Shop Level:[-] {0}", PlayerGlobals.Instance.GetFirstShopWorldLevel());
        
        int week = PlayerGlobals.Instance.GetCurrentWeek();
        // A payment reminder is built only while the week indexes into the loan curve and
        // something is still owed. Otherwise 0 is reported as owed and a calendar hint is shown.
        if (week < DataGlobals.Instance.GetLoanCurve().Count && PlayerGlobals.Instance.GetOwedAmount() > 0)
        {
            int payment = DataGlobals.Instance.GetLoanCurve()[week];
            if (PlayerGlobals.Instance.GetGameMode() == Constants.GameMode.Easy)
            {
                // Easy mode halves the curve value with integer division, e.g. 1,001 becomes 500.
                payment /= 2;
            }

            if (payment > 0)
            {
                // If today's event is a payment event, the week counts as paid and 0 is reported
                // as owed; otherwise the week's payment is reported.
                if ((GuiGlobals.Instance.GetTodaysEvent() != null) && 
                    (GuiGlobals.Instance.GetTodaysEvent().EventType == Constants.EventCategory.Payment))
                {                    
                    _reminder.text = "This week's payment is DONE! W00t!";
                    GuiGlobals.Instance.UpdateOwed(0);
                }
                else
                {
                    _reminder.text = string.Format("[F1D8CC]REMINDER:[-] Your next payment of [ffcc33]{0:n0}[-]G is due at the end of the week!", payment);
                    GuiGlobals.Instance.UpdateOwed(payment);
                }
            }
            else
            {
                // A curve entry of zero or less shows the congratulation and does not call
                // UpdateOwed.
                _reminder.text = string.Format("[F1D8CC]CONGRATULATIONS![-] You've paid all your current debt!");
            }
                        
        }
        else
        {
            GuiGlobals.Instance.UpdateOwed(0);
            _reminder.text = "REMINDER: Check the calendar for upcoming events";
        }
        _tip.text = string.Format("[F1D8CC]TIP:[-] {0}", DataGlobals.Instance.GetRandomTipString());
    }

    /// <summary>
    /// Runs on every enable, closing the town panel before deciding which chapter section to show.
    /// </summary>
    void OnEnable()
    {
        GuiGlobals.Instance.CloseTownPanel();
        _currentChapter = PlayerGlobals.Instance.GetCurrentChapter();
        // A chapter past 3 is pulled back to 3, and the player is moved there, until the queen's
        // quest is unlocked.
        if (_currentChapter > 3 && !PlayerGlobals.Instance.IsQuestUnlocked (Constants.UnlockId.finish_queens_quest))
        {
            _currentChapter = 3;
            PlayerGlobals.Instance.GoToChapter(_currentChapter);
        }
        // At most one of Chapter1 to Chapter3 is shown; a chapter above 3 after the unlock matches
        // none of them, so all three are hidden.
        for (int i = 1; i <= 3; ++i)
        {
            _chapterTransform = transform.Find("Chapter" + i.ToString());
            if (_currentChapter == i)
            {
                _chapterTransform.gameObject.SetActive(true);
            }
            else
            {
                _chapterTransform.gameObject.SetActive(false);
            }                       
        }
    }
	
}
