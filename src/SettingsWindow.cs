/*
 * Pause-menu window with Options, Credits and Save buttons and a settings sub-panel holding
 * fullscreen, sound, music and tutorial toggles. Sound, music and tutorial choices persist in
 * PlayerPrefs as 1 or 0 and are reapplied through GuiGlobals in _OnAwake. Fullscreen starts from
 * Screen.fullScreen, and its choice is stored under "Fullscreen". Closing the window resets the
 * time scale and unpauses the shop.
 */
using UnityEngine;

public class SettingsWindow : BaseWindow {
	private UIButton _buttonOptions, _buttonCredits, _buttonSave;
	private UIToggle _toggleFullscreen, _toggleSounds, _toggleMusic, _toggleTutorials;
	private BaseWindow _panelSettings;
	
	public override void _OnAwake()
	{
		_buttonOptions = transform.Find("Grid/Options").GetComponent<UIButton>();
		EventDelegate.Add(_buttonOptions.onClick, _OnOptionsClick);
		
		_buttonCredits = transform.Find("Grid/Credits").GetComponent<UIButton>();
		EventDelegate.Add(_buttonCredits.onClick, _OnCreditsClick);
		
		_buttonSave = transform.Find("Grid/Save").GetComponent<UIButton>();
		EventDelegate.Add(_buttonSave.onClick, _OnSaveClick);
		
		_panelSettings = transform.Find("PanelSettings").GetComponent<BaseWindow>();
		
		_toggleFullscreen = _panelSettings.transform.Find("FullscreenToggle").GetComponent<UIToggle>();
		// Each toggle gets its starting value before its onChange handler is added, so setting the
		// value here does not reach the handler.
		_toggleFullscreen.value = Screen.fullScreen;
		EventDelegate.Add(_toggleFullscreen.onChange, _OnFullscreenToggle);
		
		_toggleSounds = _panelSettings.transform.Find("SoundToggle").GetComponent<UIToggle>();
		// If no key is saved, the toggle keeps its scene value and no GuiGlobals toggle call is
		// made.
		if(PlayerPrefs.HasKey("SoundOn"))
		{
			_toggleSounds.value = (PlayerPrefs.GetInt("SoundOn") == 1) ? true : false;
			GuiGlobals.Instance.ToggleSound(_toggleSounds.value);
		}
		
		_toggleMusic = _panelSettings.transform.Find("MusicToggle").GetComponent<UIToggle>();
		if(PlayerPrefs.HasKey("MusicOn"))
		{
			_toggleMusic.value = (PlayerPrefs.GetInt("MusicOn") == 1) ? true : false;
			GuiGlobals.Instance.ToggleMusic(_toggleMusic.value);
		}
		
		_toggleTutorials = _panelSettings.transform.Find("TutorialToggle").GetComponent<UIToggle>();
		if(PlayerPrefs.HasKey("TutorialOn"))
		{
			_toggleTutorials.value = (PlayerPrefs.GetInt("TutorialOn") == 1) ? true : false;
			GuiGlobals.Instance.ToggleTutorial(_toggleTutorials.value);
		}
		
		EventDelegate.Add(_toggleMusic.onChange, _OnMusicToggle);
		EventDelegate.Add(_toggleSounds.onChange, _OnSoundsToggle);
		EventDelegate.Add(_toggleTutorials.onChange, _OnTutorialToggle);
		
		base._OnAwake();
	}

	#region BaseWindow
	public override void _OnOpen()
	{
		base._OnOpen();
	}
	
	public override void _OnClose()
	{
		// The time scale goes back to 1 and the shop is unpaused before the base close runs.
		Time.timeScale = 1f;
		GuiGlobals.Instance.UnpauseShop();
		base._OnClose();
	}

	#endregion

	#region Private
	void _OnTutorialToggle()
	{
		HelperGlobals.Instance.SendMessage("Tutorial Toggled " + _toggleTutorials.value, Constants.DebugType.Message);
		
		GuiGlobals.Instance.ToggleTutorial(_toggleTutorials.value);
		
		// Stored as 1 for on and 0 for off, the same encoding that _OnAwake reads back.
		int val = _toggleTutorials.value ? 1 : 0;
		PlayerPrefs.SetInt("TutorialOn", val);
	}
	
	void _OnSoundsToggle()
	{
		HelperGlobals.Instance.SendMessage("Sounds Toggled " + _toggleSounds.value, Constants.DebugType.Message);
		
		GuiGlobals.Instance.ToggleSound(_toggleSounds.value);
		
		int val = _toggleSounds.value ? 1 : 0;
		PlayerPrefs.SetInt("SoundOn", val);
	}
	
	void _OnMusicToggle()
	{
		HelperGlobals.Instance.SendMessage("Music Toggled " + _toggleMusic.value, Constants.DebugType.Message);
		
		GuiGlobals.Instance.ToggleMusic(_toggleMusic.value);
		
		int val = _toggleMusic.value ? 1 : 0;
		PlayerPrefs.SetInt("MusicOn", val);
	}
	
	void _OnFullscreenToggle()
	{
		HelperGlobals.Instance.SendMessage("Fullscreen Toggled " + _toggleFullscreen.value, Constants.DebugType.Message);

		GuiGlobals.Instance.ToggleFullscreen(_toggleFullscreen.value);

		// Written as 1 or 0 like the other toggles, but _OnAwake takes fullscreen from the screen
		// state rather than from this key.
		if(!_toggleFullscreen.value)
			PlayerPrefs.SetInt("Fullscreen", 0);
		else
			PlayerPrefs.SetInt("Fullscreen", 1);
	}
	
	void _OnOptionsClick()
	{
		_panelSettings.Open();
	}
	
	void _OnCreditsClick()
	{
		// The credits message shows the running build's version from Application.version.
		GuiGlobals.Instance.ShowSimpleMessage(string.Format("[6C6D7EFF]Version {0}[-]\n\nCode/Art/Design: [ef8e8e]Sample Studio[-]\n\n[86ACBFFF]Additional Art:[-] artist_example\n[86ACBFFF]Music Composer:[-] Jane Doe", Application.version), true, null, null);
	}

	void _OnSaveClick()
	{
		// The save screen opens only on the world map after First_Time_Shop is unlocked. Anywhere
		// else, a message points the player to the world map.
		if(GuiGlobals.Instance.IsOnWorldMap() && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.First_Time_Shop))
			GuiGlobals.Instance.OpenSaveData();
		else
			GuiGlobals.Instance.ShowSimpleMessage("Cannot Save at this time\nTry saving from the World Map", true, null, null);
	}	
	#endregion
}
