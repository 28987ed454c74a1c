using UnityEngine;
using System.Collections;

/// <summary>
/// The game's start class, at the root of the Main scene. Its children are the UI camera
/// ("Camera", which holds the containers GuiGlobals finds), the overlay ("Overlay"), the
/// right-click and bulk-bin menus, the music ("MusicController") and Steam ("SteamController");
/// the extra 2D camera is the root "Gui2DCamera", which keeps itself. It keeps itself across
/// scenes, starts the globals in the order they need each other, opens the start menu, and runs
/// the shop's day clock.
/// </summary>
public class PersistentController : MonoBehaviour
{
	/// <summary>
	/// Seconds from StartKillTimer to the application's end.
	/// </summary>
	private const float KILL_DELAY = 5.0f;

	private Transform _uiCamera;
	private Camera _extraCamera;
	private Transform _musicObject;
	private SteamController _steamController;
	private OverlayController _overlayController;
	private ContainerRightClick _containerRightClick;
	private ContainerBulkBinMenu _containerBulkBinMenu;

	/// <summary>
	/// Seconds the shop has sold today; zero outside a selling day.
	/// </summary>
	private float _daySeconds = 0f;
	private bool _isDayOver = false;
	private bool _isEventEvaluated = false;

	#region start
	void Awake()
	{
		DontDestroyOnLoad(gameObject);

		_uiCamera = transform.Find("Camera");
		_extraCamera = GameObject.Find("/Gui2DCamera").GetComponent<Camera>();
		_musicObject = transform.Find("MusicController");
		_steamController = transform.Find("SteamController").GetComponent<SteamController>();
		_overlayController = transform.Find("Overlay").GetComponent<OverlayController>();
		_containerRightClick = transform.Find("Container_RightClick").GetComponent<ContainerRightClick>();
		_containerBulkBinMenu = transform.Find("Container_BulkBinMenu").GetComponent<ContainerBulkBinMenu>();
	}

	/// <summary>
	/// The player's state comes first: DataGlobals reads its game mode while it builds the
	/// calendar. The GUI comes before the data, whose checks show messages. The data loads once:
	/// after a restart (Main loads again) a second load would add the calendar's events again.
	/// What the player sees
	/// first waits a frame, for the windows GuiGlobals found have started, which hides them: then
	/// Steam, which reports a missing Steam with a message, and the start menu.
	/// </summary>
	void Start()
	{
		PlayerGlobals.Instance.Init();
		GuiGlobals.Instance.Init(_uiCamera, _extraCamera, _musicObject);
		if (!DataGlobals.Instance.IsDataLoaded())
		{
			DataGlobals.Instance.Init();
		}

		StartCoroutine(_ShowStart());
	}

	private IEnumerator _ShowStart()
	{
		yield return null;

		_steamController.Initialize();

		GuiGlobals.Instance.ShowStartMenu();
		GuiGlobals.Instance.PlayMusic(Constants.Music.MENU);
	}

	public void DestroyYoSelf()
	{
		Destroy(gameObject);
	}

	public void StartKillTimer()
	{
		StartCoroutine(_KillAfterDelay());
	}

	private IEnumerator _KillAfterDelay()
	{
		yield return new WaitForSeconds(KILL_DELAY);
		Application.Quit();
	}

	/// <summary>
	/// Windowed size; GuiGlobals.ToggleFullscreen passes the remembered or default size.
	/// </summary>
	public void SetCurrWH(int w, int h)
	{
		Screen.SetResolution(w, h, false, 60);
	}
	#endregion

	#region day clock
	/// <summary>
	/// The clock runs while a shop sells and isn't paused, and stands at zero in setup and away
	/// from a shop. When it reaches the day's length the day ends once, through GuiGlobals.
	/// </summary>
	void Update()
	{
		if (!GuiGlobals.Instance.IsWorldStarted() || GuiGlobals.Instance.IsSetupMode())
		{
			_daySeconds = 0f;
			_isDayOver = false;
			return;
		}
		if (_isDayOver || GuiGlobals.Instance.IsPaused())
		{
			return;
		}

		_daySeconds += Time.deltaTime;
		if (_daySeconds >= PlayerGlobals.Instance.GetDayLengthInSeconds())
		{
			_isDayOver = true;
			GuiGlobals.Instance.ShowDayEndMenu();
		}
	}

	/// <summary>
	/// 0 at the start of a selling day, 1 at its end.
	/// </summary>
	public float GetDaytimePercent()
	{
		return Mathf.Clamp(_daySeconds / PlayerGlobals.Instance.GetDayLengthInSeconds(), 0f, 1f);
	}

	/// <summary>
	/// True while a selling day is under way, so leaving now ends that day early; false in
	/// setup or away from a shop.
	/// </summary>
	public bool CheckPreemptiveExit()
	{
		return GuiGlobals.Instance.IsWorldStarted() && !GuiGlobals.Instance.IsSetupMode();
	}

	/// <summary>
	/// Whether today's special event has been rolled.
	/// </summary>
	public bool IsEventEvaluated()
	{
		return _isEventEvaluated;
	}

	public void SetEvaluatedEvent(bool b)
	{
		_isEventEvaluated = b;
	}
	#endregion

	#region overlay and menus
	public void ShowUI(bool b)
	{
		_overlayController.gameObject.SetActive(b);
	}

	public OverlayController GetOverlayControllerScript()
	{
		return _overlayController;
	}

	public void ShowBuildRightClick(ShelfObject shelf, ShelfItemObject shelfItem, PointInt clickPos, bool b)
	{
		if (b)
		{
			_containerRightClick.SetShelf(shelf);
			_containerRightClick.SetShelfItem(shelfItem);
			_containerRightClick.SetClickPos(clickPos);
			_containerRightClick.Open();
		}
		else
		{
			_containerRightClick.Close();
		}
	}

	public bool IsRightClickContainerOpen()
	{
		return _containerRightClick.gameObject.activeSelf;
	}

	public void ShowBulkBinMenu(bool b)
	{
		if (b)
		{
			_containerBulkBinMenu.Open();
		}
		else
		{
			_containerBulkBinMenu.Close();
		}
	}
	#endregion
}
