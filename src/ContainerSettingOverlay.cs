/*
 * A settings overlay with two views, a month calendar and the player stats, and it shows one while
 * hiding the other. OpenStatus does nothing until the calendar tip has been seen; otherwise it
 * starts the calendar at the current game month. The arrow buttons step _currMo back or forward by
 * one month and redraw. _ShowCalendar rebuilds 28 day cells from the events for that month's
 * offset from the current month, marks today, and writes the month and year caption.
 */
using System.Collections.Generic;
using UnityEngine;

class ContainerSettingOverlay : SettingsWindow
{
	private Transform _calendar;
	private UITable _table;
	private UILabel _calLabel;
	
	private Transform _stats;
	private ContainerPlayerStats _statsScript;
	
	public GameObject CalendarDay;
	
	private UIButton _prevMonth;
	private UIButton _nextMonth;
	
	/// <summary>
	/// Month index counted from the current game year; it can reach -1 or 12, and the caption then
	/// wraps to the previous or next year.
	/// </summary>
	private int _currMo;
	
	public override void _OnAwake()
	{
		_calendar	= this.transform.Find ("Calendar");
		_table		= _calendar.Find ("Table").GetComponent<UITable>();
		_calLabel	= _calendar.Find ("Label").GetComponent<UILabel>();
		_calLabel.text = string.Empty;
		
		_stats		= this.transform.Find ("Stats");
		_statsScript= _stats.GetComponent<ContainerPlayerStats>();
		
		_prevMonth	= _calendar.Find("PrevArrow").GetComponent<UIButton>();
		_nextMonth	= _calendar.Find("NextArrow").GetComponent<UIButton>();
		EventDelegate.Add(_prevMonth.onClick, _OnClickPrevMo);
		EventDelegate.Add(_nextMonth.onClick, _OnClickNextMo);
	}
	
	public void OpenStatus()
	{
		if (!PlayerGlobals.Instance.HasSeenCalendarTip())
		{
			return;
		}
		
		GuiGlobals.Instance.HideSellablesMenu();
		
		// Resetting to the current month on each open discards any earlier arrow navigation.
		_currMo = PlayerGlobals.Instance.GetGameTime().Month;
		
		_ShowCalendar();
		
		_HideStats();
		
		this.Open ();
	}
	
	public void OpenStats()
	{
		GuiGlobals.Instance.HideSellablesMenu();
		
		_ShowStats();
		_HideCalendar();
		
		this.Open ();
	}
	
	private void _HideStats()
	{
		_stats.gameObject.SetActive (false);
	}
	
	private void _ShowStats()
	{
		_statsScript.SetupInfo ();
		_stats.gameObject.SetActive (true);
	}
	
	private void _HideCalendar()
	{
		_calendar.gameObject.SetActive (false);
	}
	
	private void _OnClickPrevMo()
	{
		_ShowCalendar(-1);
	}
	
	private void _OnClickNextMo()
	{
		_ShowCalendar(1);
	}
	
	/// <summary>
	/// nSkip is the arrow step, -1 or 1, and 0 when the calendar opens.
	/// </summary>
	private void _ShowCalendar(int nSkip = 0)
	{
		_currMo = _currMo + nSkip;
		
		// Traced: with game month 5, Next gives _currMo 6 and nSkip 1, so Next is disabled and
		// Prev enabled; Prev then gives 5 with nSkip -1 and falls to the last branch, which
		// enables only Next. The first branch gives the same result for _currMo below 0 or for
		// month 0 of year 0.
		if (_currMo <= -1 || 
		    (PlayerGlobals.Instance.GetGameTime().Month + nSkip == 0 && PlayerGlobals.Instance.GetGameTime().Year == 0) ||
		    (_currMo == 0 && PlayerGlobals.Instance.GetGameTime().Year == 0))
		{
			_nextMonth.isEnabled 	= true;
			_prevMonth.isEnabled 	= false;
		}
		else if (nSkip >= 1)
		{
			_nextMonth.isEnabled	= false;
			_prevMonth.isEnabled	= true;
		}
		else
		{
			_nextMonth.isEnabled	= true;
			_prevMonth.isEnabled	= false;
		}
		
		// Events are requested by offset from the game month, so _currMo 6 with game month 5 asks
		// for offset 1; the dictionary is keyed by zero-based day index.
		Dictionary<int, EventStruct> days	= GuiGlobals.Instance.GetThisMonthsEvents(_currMo - PlayerGlobals.Instance.GetGameTime().Month);
		
		GameObject go; EventStruct es;
		ButtonCalendarDate date;
		// note is reset per day, so a day with a skipped Payment or Ending shows no note.
		string sprite		= "qmark00";
		string note			= string.Empty;
		
		HelperGlobals.Instance.DestroyAllChildren(_table.transform);
		
		// Every month is drawn with 28 cells.
		int nMax		= 28;
		
		for (int i=0; i<nMax; i++)
		{
			note	= string.Empty;
			go 		= NGUITools.AddChild (_table.gameObject, CalendarDay);
			date 	= go.GetComponent<ButtonCalendarDate>();
			
			if (days.ContainsKey(i))
			{
				es	= days[i];
				
				switch (es.EventType)
				{
				case Constants.EventCategory.Contest:
				case Constants.EventCategory.Decoration:
					sprite = "icon_scroll";
					break;
				case Constants.EventCategory.Payment:
					sprite = "cash_00";
					break;
				case Constants.EventCategory.Ending:
					sprite = "icon_paper";
					break;
				case Constants.EventCategory.Challenge:
					sprite = "icon_paper";
					break;
				case Constants.EventCategory.Default:
					sprite = "bonus00";
					break;
				}
				
				if (es.EventType == Constants.EventCategory.Payment)
				{
					if (PlayerGlobals.Instance.GetGameMode() != Constants.GameMode.Sandbox)
					{
						// Easy mode halves the amount shown, using integer division, so 75 shows
						// as 37; in Sandbox, payment days get neither a note nor an icon.
						int value = (es as PaymentEventStruct).Value;
						if (PlayerGlobals.Instance.GetGameMode() == Constants.GameMode.Easy)
						{
							value /= 2;
						}
						note = string.Format ("Payment of {0} due today", value);
						date.ShowSprite(sprite);
					}
				}
				else if (es.EventType == Constants.EventCategory.Ending)
				{
					if (PlayerGlobals.Instance.GetGameMode() != Constants.GameMode.Sandbox)
					{
						note = es.Description;
						date.ShowSprite(sprite);
					}
				}
				else if (es.EventType == Constants.EventCategory.Challenge)
				{
					// Challenge notes append the evaluated affinity over this week's target value,
					// in parentheses.
					note = es.Description + string.Format (" ({0}/{1})", PlayerGlobals.Instance.EvaluateAffinityEvent(), PlayerGlobals.Instance._thisWeeksAffinityValue);
					date.ShowSprite(sprite);
				}
				else
				{
					note = es.Description;
					date.ShowSprite(sprite);
				}
			}
			else
			{
				date.HideSprite();
			}
			
			// Cells are labelled 1 to 28 while i stays zero-based, so the today check compares i
			// with the game day directly.
			date.SetText(string.Format ("{0}", (i+1)), note);
			if (_currMo == PlayerGlobals.Instance.GetGameTime().Month &&
			    i == PlayerGlobals.Instance.GetGameTime().Day)
			{
				date.SetToday(true);
			}
			else
			{
				date.SetToday(false);
			}
		}
		
		_table.repositionNow = true;
		
		
		GameTimeObject gd	= PlayerGlobals.Instance.GetGameTime();
		int nMonth 			= _currMo;
		int nYear			= gd.Year;
		
		// Caption wrap: _currMo 12 shows month 0 of the next year, and -1 shows month 11 of the
		// previous year when one exists; the year is shown one-based, so year 0 reads "Year 1".
		if (_currMo >= 12)
		{
			nMonth = 0;
			nYear++;
		}
		else if (_currMo <= -1 && nYear > 0)
		{
			nMonth = 11;
			nYear--;
		}
		
		_calLabel.text = string.Format ("[ffba00]{0}[-] - Year [ffba00]{1}[-]", Constants.GetMonthName(nMonth), nYear + 1);
		_calendar.gameObject.SetActive(true);
	}
}
