/*
 * Runs the start menu. It restores the sound and music toggles from PlayerPrefs, saves each toggle
 * change back, and routes the menu buttons to loading, starting or quitting the game. The change
 * handlers are attached in _OnStart after the saved values are applied, so restoring a value
 * triggers no save or debug message.
 */
using UnityEngine;

public class ContainerStartMenu : BaseWindow
{
	private UIToggle _toggleFullscreen;
	private UIToggle _toggleSounds;
	private UIToggle _toggleMusic;
	private UIToggle _toggleEasy;
	
	private PanelCollections _panelBadges;
	private UIButton _badgeButton;
	
	private GameObject demolabel;
	
	public override void _OnAwake()
	{
		base._OnAwake ();
		
		_panelBadges		= this.transform.Find("PanelCollection").GetComponent<PanelCollections>();
		_badgeButton		= this.transform.Find ("Panel/Buttons/BadgeButton").GetComponent<UIButton>();
		
		_toggleFullscreen 	= base.transform.Find ("Panel/Buttons/FullscreenToggle").GetComponent<UIToggle> ();
		// The fullscreen toggle mirrors the actual screen state, not a saved preference.
		_toggleFullscreen.value 
							= Screen.fullScreen;
		
		_toggleSounds		= base.transform.Find ("Panel/Buttons/SoundToggle").GetComponent<UIToggle>();
		_toggleMusic		= base.transform.Find ("Panel/Buttons/MusicToggle").GetComponent<UIToggle>();
		_toggleEasy			= base.transform.Find ("Panel/Buttons/EasyToggle").GetComponent<UIToggle>();
		
		demolabel			= base.transform.Find ("Panel/demolabel").gameObject;
	}
	
	public override void _OnStart ()
	{
		EventDelegate.Add(_toggleFullscreen.onChange, _OnFullscreenToggle);
		
		if (PlayerPrefs.HasKey("SoundOn"))
		{
			// A saved 1 means on and any other value means off; with no saved key, the toggle
			// keeps its authored state and no ToggleSound or ToggleMusic call is made.
			_toggleSounds.value = (PlayerPrefs.GetInt("SoundOn") == 1) ? true : false;
			GuiGlobals.Instance.ToggleSound(_toggleSounds.value);	
		}
		
		if (PlayerPrefs.HasKey ("MusicOn"))
		{
			_toggleMusic.value 	= (PlayerPrefs.GetInt("MusicOn") == 1) ? true : false;
			GuiGlobals.Instance.ToggleMusic(_toggleMusic.value);		
		}
		
		EventDelegate.Add(_toggleSounds.onChange, _OnSoundsToggle);
		EventDelegate.Add(_toggleMusic.onChange, _OnMusicToggle);
		EventDelegate.Add(_toggleEasy.onChange, _OnEasyToggle);
		
		// The badge button appears only once this key exists in PlayerPrefs.
		string weekOne	= "First_Badge_Obtained";

		if (PlayerPrefs.HasKey(weekOne))
		{
			_badgeButton.gameObject.SetActive(true);
		}
		else
		{
			_badgeButton.gameObject.SetActive(false);
		}
		
		demolabel.SetActive (false);
	}
	
	/// <summary>
	/// Removes every PlayerPrefs key, including the sound, music, fullscreen and warning keys
	/// written in this class.
	/// </summary>
	private void _OnYesDelete()
	{
		PlayerPrefs.DeleteAll();
	}
	
	private void _OnSoundsToggle()
	{
		HelperGlobals.Instance.SendMessage("Sounds Toggled " + _toggleSounds.value, Constants.DebugType.Message);
		GuiGlobals.Instance.ToggleSound(_toggleSounds.value);
		int SoundOn = (_toggleSounds.value) ? 1 : 0;
		PlayerPrefs.SetInt("SoundOn", SoundOn);

	}
	
	private void _OnMusicToggle()
	{
		HelperGlobals.Instance.SendMessage("Music Toggled " + _toggleMusic.value, Constants.DebugType.Message);
		GuiGlobals.Instance.ToggleMusic(_toggleMusic.value);
		int MusicOn = (_toggleMusic.value) ? 1 : 0;
		PlayerPrefs.SetInt("MusicOn", MusicOn);

		// Turning music on restarts the menu track; turning it off relies on ToggleMusic alone.
		if (MusicOn == 1)
		{
			GuiGlobals.Instance.PlayMusic(Constants.Music.MENU);
		}
	}
	
	private void _OnFullscreenToggle()
	{
		
		HelperGlobals.Instance.SendMessage ("Fullscreen Toggled " + _toggleFullscreen.value, Constants.DebugType.Message);
		GuiGlobals.Instance.ToggleFullscreen(_toggleFullscreen.value);
		
		if (_toggleFullscreen.value == false)
		{
			PlayerPrefs.SetInt("Fullscreen", 0);
		}
		else
		{
			PlayerPrefs.SetInt("Fullscreen", 1);
		}
		
	}

	private void _OnEasyToggle()
	{
		HelperGlobals.Instance.SendMessage("Easy Toggled " + _toggleEasy.value, Constants.DebugType.Message);
		
		// The Easy toggle switches between Sandbox and Story modes; the warning is gated by its
		// own PlayerPrefs key, so it appears only the first time Easy is turned on.
		if (_toggleEasy.value)
		{
			PlayerGlobals.Instance.SetGameMode(Constants.GameMode.Sandbox);
			
			if (!PlayerPrefs.HasKey("HasSeenEasyWarning_Alpha"))
			{
				GuiGlobals.Instance.ShowSimpleMessage("NOTE:\nYou cannot earn Badges in Easy Mode", true, null, null);
				PlayerPrefs.SetInt("HasSeenEasyWarning_Alpha", 1);
			}
		}
		else
		{
			PlayerGlobals.Instance.SetGameMode(Constants.GameMode.Story);
		}
	}

	public void OnStartButtonClicked()
	{
		// If Steam is not initialized, an error message is shown with Application.Quit passed as
		// its callback; otherwise the load-data window opens and this menu closes.
		if (!SteamManager.Initialized)
		{
			GuiGlobals.Instance.ShowLessSimpleMessage("Please make sure you are connected to Steam and that your Pixel Shopkeeper installation folder is [f7c0bf]NOT Read-Only[-]. Write access is required to create Autosave & Save files\n\nIf you need help, please contact [f7c0bf]support@studio.example[-]", "xmark", "Error Initializing Game - Must be Connected!", true, Application.Quit);
		}
		else
		{
			GuiGlobals.Instance.OpenLoadData();
			Close();
		}
	}

	public void OnSandboxButtonClicked()
	{
		PlayerGlobals.Instance.SetGameMode(Constants.GameMode.Sandbox);
		Close();
	}

	public void OnMenuButton1Clicked()
	{
	}
	
	public void OnMenuButton2Clicked()
	{
		// Starts a shop named "Debug Shop" directly, without going through the load-data window.
		GuiGlobals.Instance.StartShop("Debug Shop", true);
		
		
		Close();
	}
	
	public void OnMenuButton3Clicked()
	{
		GuiGlobals.Instance.StartPuzzle();
		Close();
	}
	
	public void OnQuitButtonClicked()
	{
		Application.Quit();
	}

	public void OnOpenBadges ()
	{
		_panelBadges.Open ();
		
	}
	
	
	public override void _OnOpen()
	{
		base._OnOpen();
	}
	
	public override void _OnClose()
	{
		base._OnClose();
	}
}
