/*
 * Drives the top HUD bar of the shop view: gold, amount owed, the date with a season icon and
 * weekday highlight, a day-progress slider with a hover tooltip, an event banner, review stars and
 * setup/sell phase banners. Awake looks up every child by path, so renaming or moving a child in
 * the hierarchy gives a null reference there. Other code pushes values in through the public
 * setters, and only the slider polls, once per frame in Update. The phase banners are shown by
 * ShowSetupPhase or ShowSellPhase and hide themselves when their AutoPingPong animation finishes,
 * through callbacks registered in Start.
 */
using UnityEngine;
using System;

public class PanelTopMenu : MonoBehaviour {
	Transform _infoTransform, _labelsTransform;
	Transform _transEvent;
	UISprite _spriteSeason;
	UILabel _labelGold, _labelOwed, _labelDate, _labelEvent;
	UISlider _slider;
	UIButton _btnBank;

	Transform _starReviews;
	UILabel _lblReview;
	
	GameObject _spriteSetup;
	GameObject _spriteSell;
	
	void Awake()
	{
		//Init components
		_infoTransform = transform.Find("Info");
		_labelsTransform = _infoTransform.Find("Labels");
		_labelDate = _labelsTransform.Find("Date").GetComponent<UILabel>();
		_labelGold = _labelsTransform.Find("Gold").GetComponent<UILabel>();
		_labelOwed = _labelsTransform.Find("Owed").GetComponent<UILabel>();	
		
		_transEvent = _labelsTransform.Find("Event");
		_labelEvent = _transEvent.Find("Text").GetComponent<UILabel>();
		// The event banner starts hidden and appears only when SetEvent is called with show left
		// true.
		_transEvent.gameObject.SetActive(false);		
		
		_spriteSeason = _labelDate.transform.Find("Season").GetComponent<UISprite>();
		
		_slider = transform.Find("Slider").GetComponent<UISlider>();
		HoverScript hover = _slider.GetComponent<HoverScript>();
		// "timer" is the key handed to HoverScript with the enter and leave callbacks, and both
		// callbacks ignore the string they receive.
		hover.SetHoverCallbacks("timer", new GenericCallback<string>(_OnHoverSlider), new GenericCallback<string>(_OnHoverSliderOut));
		
		_btnBank = transform.Find("BankButton").GetComponent<UIButton>();
		_btnBank.gameObject.SetActive(false);
		
		_starReviews = transform.Find("Accents/Tiled/Reviews");
		_lblReview = _starReviews.Find("Label").GetComponent<UILabel>();

        _spriteSetup = transform.Find("SetupPhase").gameObject;
        _spriteSell = transform.Find("SellPhase").gameObject;

	}
	
	void _OnHoverSlider(string s)
	{
		// The percentage is measured against a 60-second day. A 90-second day gives 90/60*100-100
		// = 50, shown as "+50%", and a 60-second day shows "+0%".
		string tooltip = string.Format("^cfe4f{0}^cffffs (+^cfe4f{1:n0}^cffff%)", 
		                          PlayerGlobals.Instance.GetDayLengthInSeconds(), 
		                          PlayerGlobals.Instance.GetDayLengthInSeconds()/60f*100f-100f);
		GuiGlobals.Instance.Show2DTooltip(tooltip, HelperGlobals.Instance.GetExtraCameraWorldPos());
	}
	
	void _OnHoverSliderOut(string s)
	{
		GuiGlobals.Instance.ForceHide2DTooltip();
	}
	
	void Start()
	{
		//Update with initial values
		GuiGlobals.Instance.UpdateDateDisplay();

		PlayerGlobals.Instance.TriggerSpecialEventText();

		// register margin animation callback
		AutoPingPong margins = _spriteSell.GetComponent<AutoPingPong>();
		margins.SetFinishCallback(HideSellPhase);
        AutoPingPong thing = _spriteSetup.GetComponent<AutoPingPong>();
        thing.SetFinishCallback(HideSetupPhase);
	}

    void HideSetupPhase() {
        _spriteSetup.SetActive(false);
    }
    void HideSellPhase() {
        _spriteSell.SetActive(false);
    }

    /// <summary>
    /// Shows one phase banner and hides the other so the two never overlap. The shown banner stays
    /// until its animation finish callback hides it.
    /// </summary>
    public void ShowSetupPhase() {
        _spriteSetup.SetActive(true);
        _spriteSell.SetActive(false);
    }
    public void ShowSellPhase() {
        _spriteSell.SetActive(true);
        _spriteSetup.SetActive(false);

    }

	void Update()
	{
		// The daytime percent goes straight into the slider every frame. If the slider was not
		// found in Awake, an error is logged every frame instead.
		if(_slider != null)
			_slider.value = GuiGlobals.Instance.GetDaytimePercent();
		else
			HelperGlobals.Instance.SendMessage("Slider is null", Constants.DebugType.Error);
	}
	
	public void SetEvent(string msg, bool show=true)
	{
		_labelEvent.text = msg;
		// Passing show as false still updates the text but hides the banner.
		_transEvent.gameObject.SetActive(show);
	}
	
	public void SetGold(string s)
	{
		_labelGold.text = s;
	}
	
	public void SetOwed(int n)
	{
		// While an affinity event key is set, the owed label is left exactly as it is.
		if(PlayerGlobals.Instance.GetAffinityEventKey() != null && PlayerGlobals.Instance.GetAffinityEventKey() != string.Empty)
			return;
		
		// The label is cleared when n is zero or nothing is owed. Otherwise n is formatted with
		// thousands separators, so 1500 becomes "1,500G" above "DUE".
		if(n == 0 || PlayerGlobals.Instance.GetOwedAmount() <= 0)
			_labelOwed.text = string.Empty;
		else
			_labelOwed.text = string.Format("[00ff00]{0:n0}[-]G\nDUE", n);
	}
	
	public void SetOwed(string s)
	{
		_labelOwed.text = s;
	}
	
	/// <summary>
	/// Shows a floating change amount next to the gold label, then rewrites the gold text. A zero
	/// change only updates the text.
	/// </summary>
	public void SetGold(long n, int change)
	{
		if(change != 0)
		{
			// Offsets 100 right and 10 down from the label, maps that point to world space through
			// this panel's transform, then to screen space with the UI camera for the floating
			// text.
			Vector3 worldPos = _labelGold.transform.localPosition + new Vector3(100,-10,0);
			worldPos = transform.TransformPoint(worldPos);
			worldPos = GuiGlobals.Instance.GetUICamera().WorldToScreenPoint(worldPos);
			// Gains and losses use different colour prefixes. The n0 format keeps the minus on
			// losses but adds no plus on gains, so 250 shows "250" and -250 shows "-250".
			if(change > 0)
			{
				GuiGlobals.Instance.ShowAnimatedText(string.Format("{0}{1:n0}", "^c0f0f", change), worldPos, 0.75f, false);
			}
			else
			{
				GuiGlobals.Instance.ShowAnimatedText(string.Format("{0}{1:n0}", "^cf00f", change), worldPos, 0.75f, false);
			}
			
		}
		
		SetGold(string.Format("[ffcc33]{0:n0}[-]G", n));
	}
	
	/// <summary>
	/// Random.Range with ints excludes the upper bound, so max is nLevel-1 or nLevel, clamped to
	/// 1..6 and then capped at 5 inside the loop. Children "1".."4" are switched off first, then
	/// "1".."max-1" are switched on. If max ends up 1 the loop never runs, the reviews are hidden
	/// and false is returned.
	/// </summary>
	public bool UpdateReviews(int nLevel, bool bShow)
	{
		int i = 2;
		// Example: nLevel 4 draws 3 or 4. If it draws 4, children "1" to "3" are switched on and a
		// review string for 4 is picked.
		int max = Mathf.Clamp(UnityEngine.Random.Range(nLevel-1, nLevel+1), 1, 6);
		for(int s = 1; s < 5; s++)
			_starReviews.Find(s.ToString()).gameObject.SetActive(false);
		while(i <= max)
		{
			if(max > 5)
				max = 5;
			
			_starReviews.Find((i-1).ToString()).gameObject.SetActive(true);
			if(i == max)
			{
				_lblReview.text = DataGlobals.Instance.GetRandomReviewString(max);
				_starReviews.gameObject.SetActive(bShow);
				return true;
			}
			
			i++;
		}
		
		_starReviews.gameObject.SetActive(false);
		return false;
	}

	
	/// <summary>
	/// Rebuilds the date label from the game time, sets the season sprite, tints today's weekday
	/// cell in the grid and returns the label text.
	/// </summary>
	public string UpdateDateDisplay()
	{
		// update big daty display
		GameTimeObject time = PlayerGlobals.Instance.GetGameTime();
		// Year and Day are shown one-based, and the weekday comes from Day%7. For example, Day 9
		// displays as day 10 with weekday index 2.
		_labelDate.text = string.Format("[e68f8f]Yr[-][ffcc33]{0}[-] [e68f8f]{1}[-][ffcc33]{2}[-][e68f8f],[-][ffcc33]{3}[-]", time.Year+1, Constants.GetMonthName(time.Month), time.Day+1, Constants.GetDayName(time.Day%7));
		
		// Months 2-4 map to spring, 5-7 to summer and 8-10 to fall. Every other value, including
		// 0, 1 and 11, falls through to winter.
		switch(time.Month)
		{
		case 8: case 9: case 10:
			_spriteSeason.spriteName = "seasons_fall";
			break;
		case 5: case 6: case 7:
			_spriteSeason.spriteName = "seasons_summer";
			break;
		case 2: case 3: case 4:
			_spriteSeason.spriteName = "seasons_spring";
			break;
		default:
			_spriteSeason.spriteName = "seasons_winter";
			break;
		}
		
		bool foundDay = false;
		Transform grid = _labelDate.transform.Find("Grid");
		// Every child of Grid is reset to white except the one named after today's weekday, which
		// gets the highlight colour. If no child matches, a warning is logged.
		foreach(Transform t in grid)
		{
			if(t.name == Constants.GetDayName(time.Day%7))
			{
				t.GetComponent<UISprite>().color = HelperGlobals.Instance.HexToColor("962424");
				foundDay = true;
			}
			else
				t.GetComponent<UISprite>().color = HelperGlobals.Instance.HexToColor("ffffff");
		}
		
		if(!foundDay)
			HelperGlobals.Instance.SendMessage(string.Format("Huhhhh...the day {0} is not getting highlighted??", Constants.GetDayName(time.Day%7)), Constants.DebugType.Warning);
		
		return _labelDate.text;
	}
	
	public bool UpdateSpecialButtons(Constants.UnlockId unlockId)
	{
		// Returns false without logging when PlayerGlobals refuses the unlock. On success, the
		// bank unlock also logs a message.
		if(!PlayerGlobals.Instance.Unlock(unlockId, null))
			return false;
		
		if(unlockId == Constants.UnlockId.Unlock_Bank)
		{//bank
			HelperGlobals.Instance.SendMessage("UNLOCKED THE BANK", Constants.DebugType.Message);
		}
		
		return true;
	}
	
	void OnEnable()
	{
	}
	
}
