/*
 * A message window that lists worlds the player has named. Clicking one makes it the current
 * world, loads the Shop scene and then closes the window and the map. The grid's buttons already
 * exist in the scene, and each GameObject's name is read as a world id. On each open, buttons with
 * no player name are hidden, and every button's click is rewired to _OnWorldClick with its id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ContainerSelectWorld : ContainerSimpleMessage
{
	
	protected UILabel _title;
	
	protected GenericCallback<string> _callback;
	
	protected UIScrollView	_panel;
	protected UIGrid 		_grid;
	
	protected List<UIButton> _listButtons;
	
	public override void _OnAwake()
	{
		base._OnAwake();
		
		_title	= this.transform.Find ("Title").GetComponent<UILabel>();
		_panel	= this.transform.Find ("WorldSelect_Scrollview").GetComponent<UIScrollView>();
		_grid	= _panel.transform.Find("Grid").GetComponent<UIGrid>();
		
		_listButtons = new List<UIButton> ();
	}

	protected void _OnWorldClick(string button)
	{
		HelperGlobals.Instance.SendMessage("Clicked " + button, Constants.DebugType.Message);
		
		// The current world is set before the scene load.
		PlayerGlobals.Instance.SetCurrentWorld(button);
		
		UnityEngine.SceneManagement.SceneManager.LoadScene("Shop");
		
		StartCoroutine(_OnLevelWasLoaded());
	}
	
	IEnumerator _OnLevelWasLoaded()
	{
		// LoadScene completes on the following frame, so waiting one frame lets the Shop scene
		// take over before the window closes and the contest starts.
		yield return null;
		
		// As the ending's shop leaves the map (ButtonTownMap._OnLevelWasLoadedEnd): the choice and
		// the map close.
		Close();
		GuiGlobals.Instance.StartDecorationContest();
		GuiGlobals.Instance.HideWorldMap();
	}
	
	public void SetTitle(string s)
	{
		_title.text = s;
	}

	public override void _OnOpen ()
	{
		_listButtons.Clear();
		
		Transform t;
		string world;
		string user;
		UILabel label;
		UIButton button;
		for (int i=0; i<_grid.transform.childCount; i++)
		{
			t			= _grid.transform.transform.GetChild(i);
			world	 	= t.gameObject.name;
			user		= PlayerGlobals.Instance.GetWorldName(world);
			
			button		= t.GetComponent<UIButton>();
			label		= t.Find("Label").GetComponent<UILabel>();
			
			// Worlds with a null or empty player name are hidden, but they still get a handler and
			// are added to _listButtons.
			if (user != null && user != string.Empty)
			{
				label.text 	= string.Format ("{0} - {1}", user, DataGlobals.Instance.GetWorldDataById(world).name);
				t.gameObject.SetActive(true);
			}
			else
			{
				t.gameObject.SetActive(false);
			}
			
			// This runs on every open, so onClick is cleared first to keep a single handler
			// per button.
			EventDelegate ed = new EventDelegate(this, "_OnWorldClick");
			ed.parameters[0].value = world;
			button.onClick.Clear();
			button.onClick.Add(ed);
			
			_listButtons.Add (button);
		}
		
		base._OnOpen();
	}
	
	public override void _OnClose()
	{
		base._OnClose ();
	}
	
	
}
