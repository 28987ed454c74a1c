/*
 * Base for dated game events. It stores an id, category, description and a day, month and year in
 * which -1 acts as a wildcard. IsOnDay, IsToday and IsThisMonth compare that date with game time.
 * Subclasses override FireEvent and may end the game through _GameOver, which shows a message,
 * then a transition, then loads the GameOver scene.
 */
using UnityEngine;

public class EventStruct {
	protected string _id;
	public string Description;

	public Constants.EventCategory EventType;
	public int Year;
	public int Month;
	public int Day;

    public EventStruct()
    {
        
    }

	public EventStruct(string id, Constants.EventCategory type, string desc, int d, int m = -1, int y = -1) {
		_Initialize(id, type, desc, d, m, y);
	}

	protected void _Initialize(string id, Constants.EventCategory type, string desc, int d, int m, int y) {
		_id = id;
		EventType = type;
		Description = desc;
		Day = d;
		Month = m;
		Year = y;
	}

	public Constants.UnlockId GetUnlock() {
		return DataGlobals.Instance.GetUnlockIdEnum(_id);
	}

	public string GetId() {
		return _id;
	}

    public bool IsOnDay(GameTimeObject gto)
    {
        // A field is compared only when neither side is -1, so Year -1 matches every year and a
        // query Day of -1 matches every day.
        if (Year != -1 && gto.Year != -1 && Year != gto.Year)
        {
            return false;
        }
        if (Month != -1 && gto.Month != -1 && Month != gto.Month)
        {
            return false;
        }
        if (Day != -1 && gto.Day != -1 && Day != gto.Day)
        {
            return false;
        }
        
        return true;
    }

    public bool IsToday()
    {
        return IsOnDay(PlayerGlobals.Instance.GetGameTime());
    }

	/// <summary>
	/// Checks only the given year against game time, with -1 matching any year; the event's own
	/// Year is not used.
	/// </summary>
	public bool IsThisYear(int year) {
		if (year == -1) {
			return true;
		}

		return (year == PlayerGlobals.Instance.GetGameTime().Year);
	}

	public bool IsThisMonth(int offset) {
		int year = PlayerGlobals.Instance.GetGameTime().Year;
		int month = PlayerGlobals.Instance.GetGameTime().Month;

		// Moves the current month by the offset, crossing at most one year: results of 12 or more
		// become month 0 of the next year, negatives become month 11 of the previous year. At year
		// 0 a negative month is kept as is.
		if (month + offset >= 12) {
			month = 0;
			year++;
		} else if (month + offset < 0 && year > 0) {
			month = 11;
			year--;
		} else {
			month += offset;
		}

		return IsOnDay(new GameTimeObject(year, month, -1));
	}

	public virtual void FireEvent() {
		GuiGlobals.Instance.ShowSimpleMessage("This event is out of order :(");
	}

	protected void _PostGameOver() {
		GuiGlobals.Instance.DestroyUndestroyables();
		GuiGlobals.Instance.DestroyShopDontSave();

		UnityEngine.SceneManagement.SceneManager.LoadScene("GameOver", UnityEngine.SceneManagement.LoadSceneMode.Single);
	}

	protected void _PrePreGameOver() {
		GuiGlobals.Instance.ShowTransitionGameOver(new VoidCallback(_PostGameOver));
	}

	protected void _GameOver(string msg = "[B7FFC1]ONOES![-]\nYou don't have enough money to make the payment...\nSorry T_T") {
		GuiGlobals.Instance.ShowSimpleOptionMessage(string.Empty);
		GuiGlobals.Instance.ShowSimpleMessage(msg, true, new VoidCallback(_PrePreGameOver));
	}

}
