/*
 * Lets the player pick a manager for each of their other worlds. Opening the window builds one
 * button per world except the current one. Clicking a world builds a grid of face buttons for that
 * world's available managers, and clicking a face fills the info panel. _currWorld and _currMan
 * carry the selection between these handlers, and OnSetManagerClick depends on both being set by
 * earlier clicks. The select button's caption also acts as the mode flag: OnSetManagerClick reads
 * it to decide between assigning and clearing the manager.
 */
using UnityEngine;

public class ContainerSelectManager : BaseWindow
{
	private GameObject _infoGO;
	private UILabel _name;
	private UILabel _desc;
	private UILabel _info;
	private UISprite _face;
	
	/// <summary>
	/// Note shown in place of the manager grid when the chosen world has no available managers;
	/// _UpdateManagerInfo hides it again.
	/// </summary>
	private UILabel _tempLabel;
	
	private UILabel _selectLabel;
	private UIButton _selectButton;
	
	private UIScrollView _panelStore;
	private UIGrid _gridStore;
	public GameObject StoreButton;
	
	private UIScrollView _panelMen;
	private UIGrid _gridMen;
	public GameObject FaceButton;
	
	
	/// <summary>
	/// Selection state written by _OnStoreClick and _OnFaceClick and read by OnSetManagerClick;
	/// _currMan is null until a face is clicked or after Unselect.
	/// </summary>
	private string _currWorld;
	private string _currMan;
	
	/// <summary>
	/// These captions are also compared with _selectLabel.text in OnSetManagerClick to choose the
	/// action, so editing one changes behaviour as well as text.
	/// </summary>
	private const string SELECT 	= "Select Manager";
	private const string UNSELECT 	= "Unselect Manager";
	
	
	#region BaseWindow
	
	/// <summary>
	/// Caches child widgets by hierarchy path for every later method; if a named child is missing,
	/// Find returns null and the GetComponent call throws.
	/// </summary>
	public override void _OnAwake()
	{
		Transform t 	= this.transform.Find ("Info");
		_name 			= t.Find("Name").GetComponent<UILabel>();
		_desc 			= t.Find("Desc").GetComponent<UILabel>();
		_info 			= t.Find ("Info").GetComponent<UILabel>();
		_face 			= t.Find ("Face").GetComponent<UISprite>();
		_infoGO			= t.gameObject;
		
		_tempLabel		= this.transform.Find ("Note").GetComponent<UILabel>();
		
		// The select button sits inside the Info panel, so hiding _infoGO also hides it.
		_selectButton 	= t.Find ("SelectButton").GetComponent<UIButton> ();
		_selectLabel	= _selectButton.transform.Find("Label").GetComponent<UILabel>();
		_selectLabel.text = SELECT;
		
		EventDelegate.Add(_selectButton.onClick, new EventDelegate.Callback(OnSetManagerClick));
		
		_panelStore		= this.transform.Find("Panel").GetComponent<UIScrollView>();
		_gridStore		= _panelStore.transform.Find("Grid").GetComponent<UIGrid>();
		
		_panelMen		= this.transform.Find("PanelMen").GetComponent<UIScrollView>();
		_gridMen		= _panelMen.transform.Find("Grid").GetComponent<UIGrid>();
		
		
		base._OnAwake();
	}
	
	public override void _OnStart ()
	{
		base._OnStart ();
	}
	
	public override void _OnOpen()
	{
		// Both grids are emptied because the window can be reopened and its buttons are rebuilt
		// each time; the info panel stays hidden until a manager is chosen.
		_infoGO.SetActive (false);
		
		//Destroy Children
		HelperGlobals.Instance.DestroyAllChildren (_gridMen.transform);
		HelperGlobals.Instance.DestroyAllChildren (_gridStore.transform);
		
		//Add for every mall except your own
		GameObject go;
		UILabel label;
		foreach (WorldDataObject w in PlayerGlobals.Instance.GetAllTheWorlds())
		{
			if (w.worldId == PlayerGlobals.Instance.GetCurrentWorld())
				continue;
			
			
			// Each store button's label shows the player-given name in black and the world's data
			// name in grey beneath it; the GameObject is named after the world id.
			go = NGUITools.AddChild(_gridStore.gameObject, StoreButton);
			
			label = go.transform.Find("Label").GetComponent<UILabel>();
			label.text = string.Format ("[000000]{0}[-]\n[6C6D7E]({1})[-]", 
				                            w.displayName,
				                            DataGlobals.Instance.GetWorldDataById(w.worldId).name);
			
			go.name = w.worldId;
			
			// The handler is looked up by the method name "_OnStoreClick", so renaming that method
			// means updating this string; parameter 0 carries the world id.
			EventDelegate ed = new EventDelegate(this, "_OnStoreClick");
			ed.parameters[0].value = w.worldId;
			go.GetComponent<UIButton>().onClick.Add (ed);
		}
		
		_gridStore.repositionNow = true;
		
		base._OnOpen();
	}
	
	protected void _OnStoreClick(string id)
	{
		// Choosing a world drops any earlier manager pick, so OnSetManagerClick cannot apply a
		// face picked for another world.
		_currWorld = id;
		_currMan = null;
		
		//Hide Info
		_infoGO.SetActive (false);
		HelperGlobals.Instance.DestroyAllChildren (_gridMen.transform);
		
		// With zero available managers, the grid stays empty and only the note is shown.
		int men = PlayerGlobals.Instance.GetAvailableManagers(_currWorld).Count;
		if (men <= 0)
		{
			_tempLabel.gameObject.SetActive(true);
			return;
		}
		else
		{
			_tempLabel.gameObject.SetActive(false);
		}
		
		GameObject go;
		UISprite sprite;
		foreach (string man in PlayerGlobals.Instance.GetAvailableManagers(_currWorld))
		{
			// One face button per available manager id; its click passes that id to _OnFaceClick.
			go = NGUITools.AddChild (_gridMen.gameObject, FaceButton);
			CharacterData cd = DataGlobals.Instance.GetCharacterDataById(man);
			sprite = go.transform.Find("Sprite").GetComponent<UISprite>();
			sprite.spriteName = cd.face_sprite;
			
			EventDelegate ed = new EventDelegate(this, "_OnFaceClick");
			ed.parameters[0].value = man;
			go.GetComponent<UIButton>().onClick.Add (ed);
			
			// If this world's current manager is in the list, its info appears at once with the
			// Unselect caption; _currMan stays null, which Unselect does not need because it
			// clears the manager without reading it.
			if (PlayerGlobals.Instance.GetCurrentManager(_currWorld) == man)
			{
				_UpdateManagerInfo(man, true);
			}
		}
		
		_gridMen.repositionNow = true;
	}
	
	protected void _OnFaceClick(string id)
	{
		_currMan = id;
		
		// isCurr decides whether the info panel offers Select or Unselect.
		bool isCurr = (PlayerGlobals.Instance.GetCurrentManager(_currWorld) == _currMan);
		_UpdateManagerInfo(_currMan, isCurr);
		
	}
	
	/// <summary>
	/// Fills the info panel from the character data and its sell skill, with an empty string in the
	/// Other Bonuses slot; the description label is shown only for the current manager.
	/// </summary>
	protected void _UpdateManagerInfo(string mgr, bool isCurr = false)
	{
		CharacterData cd = DataGlobals.Instance.GetCharacterDataById(mgr);
		_name.text = cd.name;
		_face.spriteName = cd.face_sprite;
		
		SkillData sd = DataGlobals.Instance.GetSkillData (cd.GetSellSkill ());
		
		_info.text = string.Format ("\n[E68F8FFF]{0}[-]\n {1}\n[F2D8CD]Other Bonuses:[-]\n {2}\n",sd.name, sd.desc, string.Empty);
		
		if (isCurr)
		{
			_selectLabel.text = UNSELECT;
			_desc.gameObject.SetActive(true);
		}
		else
		{
			_selectLabel.text = SELECT;
			_desc.gameObject.SetActive(false);
		}
		
		// Showing manager info replaces the no-managers note.
		_tempLabel.gameObject.SetActive(false);
		_infoGO.SetActive(true);
	}
	
	public void OnSetManagerClick()
	{
		// Example: after a click on a face that is not current, the caption reads SELECT, so the
		// manager is stored and the panel switches to UNSELECT; a second click takes the else
		// branch, clears the world's manager and hides the panel.
		if (_selectLabel.text == SELECT)
		{
			//Set Manager & Update Buttons
			PlayerGlobals.Instance.SetManager(_currWorld, _currMan);
			_UpdateManagerInfo(_currMan, true);
			_infoGO.SetActive(true);
		}
		else
		{
			//Clear Manager & Update Buttons
			PlayerGlobals.Instance.SetManager(_currWorld, null);
			_currMan = null;
			_infoGO.SetActive(false);
		}
	}
	
	public override void _OnClose()
	{
		base._OnClose ();
	}
	
	#endregion
}
