/*
 * Drives the in-game overlay: it finds its child panels and buttons by name in Awake, wires the
 * collections button in Start, and opens or closes windows through a stack. Each Open method first
 * closes every stacked window, then opens one panel and pushes it, so at most one window stays
 * tracked. Each of them does nothing while the global mode is Training. Opening settings, status
 * or stats sets the time scale to 0, and opening training sets it to 1.
 */
using UnityEngine;
using System.Collections;

public class OverlayController : MonoBehaviour 
{
	//private vars
	UILabel _version;

	ContainerSettingOverlay _panelStatus;
	SettingsWindow _panelSettings;

	//buttons
	BaseWindow _buttonsCollections;
	
	//buttons
	UIButton _collectionButton;

	//stack, each thing pushed onto it must be able to close itself
	Stack _stack;

	public OverlayController()
	{
	}

	// Use this for initialization
	void Awake()
	{
		//version
		_version = transform.Find("Version").GetComponent<UILabel>();
		_version.text = string.Format("Version {0}", Application.version);

		//get the settings
		_panelSettings = transform.Find("Container_Settings").GetComponent<SettingsWindow>();
		_panelStatus = transform.Find("Container_Status").GetComponent<ContainerSettingOverlay>();
		_buttonsCollections = transform.Find("Buttons_Collections").GetComponent<BaseWindow>();

		//all the little buttons
		_collectionButton = transform.Find("QuestButton").GetComponent<UIButton>();

		//stack
		_stack = new Stack();
	}
	
	// Use this for initialization
	void Start()
	{
		// Start runs after every Awake, so the button found in Awake is ready to be wired here.
		EventDelegate.Add(_collectionButton.onClick, _OnClickCollections);
	}
	
	// Update is called once per frame
	void Update() 
	{
	}

	///
	///BUTTON COLLECTIONS
	///
	protected void _OnClickCollections()
	{
		// Acts as a toggle: when the collections window is already active, closing it and emptying
		// the stack leaves nothing open.
		if(_buttonsCollections.gameObject.activeSelf)
		{
			_buttonsCollections.Close();
			_EmptyStack();
		}
		else
		{
			_EmptyStack();
			_AddToStack(_buttonsCollections);
			_buttonsCollections.Open();
		}
	}

	//set time
	private void _SetTimeScale(float pause = 0.0f)
	{
		// Defaults to 0, which freezes time-scaled updates; every call also pauses the shop
		// through GuiGlobals, including OpenTrain's call that sets 1.
		Time.timeScale = pause;
		GuiGlobals.Instance.PauseShop();
	}

	//stack
	private void _EmptyStack()
	{
		// Pops windows in last-in order and closes each one, leaving the stack empty for the next
		// push.
		while(_stack.Count > 0)
		{
			BaseWindow win = (BaseWindow)_stack.Pop();
			win.Close();
		}
	}
	private void _AddToStack(BaseWindow win)
	{
		_stack.Push(win);
	}

	///
	///PUBLIC
	///
	public void OpenBackpack()
	{
		if(GuiGlobals.Instance.GetMode() == Constants.MenuButton.Training)
			return;
		
		_EmptyStack();
		GuiGlobals.Instance.ShowInventoryMenu();
	}

	public void OpenSettings()
	{
		if(GuiGlobals.Instance.GetMode() == Constants.MenuButton.Training)
			return;
		

		GuiGlobals.Instance.HideSellablesMenu();
		_EmptyStack();
		_panelSettings.Open();
		_SetTimeScale();
		_AddToStack(_panelSettings);
	}

	public void OpenTrain()
	{
		if(GuiGlobals.Instance.GetMode() == Constants.MenuButton.Training)
			return;
		
		_EmptyStack();
		GuiGlobals.Instance.ShowTrainingMenu();
		_SetTimeScale(1.0f);
	}

	public void OpenStatus()
	{
		if(GuiGlobals.Instance.GetMode() == Constants.MenuButton.Training)
			return;
		
		_EmptyStack();
		_panelStatus.OpenStatus();
		_SetTimeScale();
		_AddToStack(_panelStatus);
	}
	
	public void OpenStats()
	{
		if(GuiGlobals.Instance.GetMode() == Constants.MenuButton.Training)
			return;
		
		_EmptyStack();
		_panelStatus.OpenStats();
		_SetTimeScale();
		_AddToStack(_panelStatus);
	}
	
	public void RestartApp()
	{
		GuiGlobals.Instance.ShowSimpleOptionMessage("Unsaved changes will be lost\nGo to Main Menu?", true, _OnRestart);
	}
	
	private void _OnRestart()
	{
		GuiGlobals.Instance.RestartGame();
	}

	public void KillApp()
	{
		GuiGlobals.Instance.ShowSimpleOptionMessage("This action will exit the application\nQuit game?", true, _OnQuit);
	}
	
	private void _OnQuit()
	{
		// Window size is stored only when windowed; a fullscreen quit leaves the previously saved
		// values untouched.
		if(!GuiGlobals.Instance.IsFullscreen())
		{
			//make it the same size it was before on quit
			PlayerPrefs.SetInt("LastWidth", Screen.width);
			PlayerPrefs.SetInt("LastHeight", Screen.height);
		}

		Application.Quit();
	}
}
