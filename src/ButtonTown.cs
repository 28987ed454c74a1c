/*
 * A town map entry for a dungeon or other location. Awake finds its New, Info, Lock and Arrow
 * children, wires the info panel's enter and cancel buttons and hides the markers.
 * UpdateInformation stores the name, description, sprite, category and enter callback, and
 * SetLocked marks the entry by switching its sprite to lock00. On release, a locked entry opens
 * the info panel without its enter button, and any other entry enters at once. Entering reports
 * the GameObject's name, closes the panel, may show one tutorial overlay and clears the new
 * markers.
 */
using UnityEngine;

public class ButtonTown : MonoBehaviour {
	GameObject _newGO;
	GameObject _infoGO;
	UIButton _enterButton;
	UIButton _cancelButton;
	UILabel _labelDesc;
	UISprite _sprite;
	GameObject _lockGO;
	string _displayName;
	Transform _arrowGO;
	GenericCallback<string> _enterCallback;
	/// <summary>
	/// Compared against "dungeon" and "cave" to choose the arrow and tutorial behaviour.
	/// </summary>
	string _category  = "dungeon";
	//==============================
	// MonoBehavior
	//==============================
	void Awake() {
		_newGO = transform.Find("New").gameObject;
		_infoGO = transform.Find("Info").gameObject;
		_lockGO = transform.Find("Lock").gameObject;
		// This child may be absent, and SetNew checks it for null.
		_arrowGO = transform.Find("Arrow");
		_sprite = transform.GetComponent<UISprite>();
		_enterButton = _infoGO.transform.Find("EnterButton").GetComponent<UIButton>() as UIButton;
		EventDelegate.Add(_enterButton.onClick, _OnEnterClick);
		_cancelButton = _infoGO.transform.Find("CancelButton").GetComponent<UIButton>() as UIButton;
		EventDelegate.Add(_cancelButton.onClick, _OnCancelClick);
		_labelDesc = _infoGO.transform.Find("Label").GetComponent<UILabel>();
		_newGO.SetActive(false);
		_infoGO.SetActive(false);
		_lockGO.SetActive(false);

	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void UpdateInformation(string name, string desc, string sprite, string category,GenericCallback<string> enterCB=null ) {
		_displayName = name;
		_labelDesc.text = string.Format("[{0}]{1}[-]\n{2}", "FFD035", name, desc);
		_sprite.spriteName = sprite;
		_sprite.MakePixelPerfect();
		_category = category;
		_enterCallback = enterCB;
	}

	public void SetNew(bool b=true) {
		if(_arrowGO != null) {
			// The arrow stays as it is for dungeon entries once dungeon00 is beaten.
			if(_category == "dungeon" && PlayerGlobals.Instance.HasBeatenDungeon("dungeon00")) {
				//Dont do it
			} else {
				_arrowGO.gameObject.SetActive(b);
			}
		}
		// The new badge is kept off once the queen's quest is unlocked, while the arrow above was
		// already set from the value passed in.
		if(b && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.finish_queens_quest)) {
			b = false;
		}
		_newGO.SetActive(b);
	}

	public void SetLocked(bool b=true) {
		// The locked state lives only in this sprite name, which OnPress checks.
		_sprite.spriteName = "lock00";
		_sprite.MakePixelPerfect();
		_sprite.gameObject.SetActive(true);
	}

	//on info confirm
	protected void _OnEnterClick() {
		if(_enterCallback != null) {
			// Passes the GameObject's name, not the display name.
			_enterCallback.Invoke(gameObject.name);
		}
		// Every enter also closes the info panel through the cancel path.
		_OnCancelClick();
	}

	protected void _OnCancelClick() {
		GuiGlobals.Instance.ShowMessageOverlay(string.Empty, false);
		_infoGO.SetActive(false);
	}

	public void Close() {
		_OnCancelClick();
	}
	//on one click
	void OnPress (bool isPressed) {
		if(!isPressed) {
			// Locked entries show the description with only the cancel button.
			if(_sprite.spriteName == "lock00") {
				_enterButton.gameObject.SetActive(false);
				_infoGO.SetActive(true);
			} else {
				_OnEnterClick();

				// At most one overlay is shown, in this order of priority. The first one is not
				// marked complete here, unlike the other two.
				if(!PlayerGlobals.Instance.HasSeenFirstDungeonTutorial() 
					&& PlayerGlobals.Instance.GetCurrentWorld() == "forest00"
					&& GuiGlobals.Instance.IsTutorialOn()) {
					GuiGlobals.Instance.ShowMessageOverlay(string.Format("Whaaat? It's the dungeon selection screen! You will unlock more dungeons as you progress. For now, click on [B7FFC1]Starter Dungeon[-] to go to your first puzzle battle!"));
				} else if(!PlayerGlobals.Instance.HasSeenTutorial("bag_tutorial") 
					&& _category == "dungeon"
					&& PlayerGlobals.Instance.GetOwnedBags().Count > 1
					&& GuiGlobals.Instance.IsTutorialOn()) {
					GuiGlobals.Instance.ShowMessageOverlay("You obtained a new bag! You can click on the current bag's button to change what you bring into the dungeon!");
					PlayerGlobals.Instance.CompleteTutorial("bag_tutorial");
				} else if(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_cave)) {
					if(_category == "dungeon" || _category == "cave") {
						if(!PlayerGlobals.Instance.HasSeenTutorial("purchase_friend_slot_tutoiral") && GuiGlobals.Instance.IsTutorialOn()) {
							GuiGlobals.Instance.ShowMessageOverlay("Once you choose a dungeon, you can choose to purchase a [ffcc00]Party Member[-] slot by clicking [B7FFC1]Purchase Slot[-] button. They will show up if you have enough affinity. You can also level up friends by training with them at the park on [ffcc00]weekdays[-]", true, null, true);
							PlayerGlobals.Instance.CompleteTutorial("purchase_friend_slot_tutoiral");
						}
					}
				}
				// Clears the arrow and new badge after entering.
				SetNew(false);
			}
		};
	}

	void OnHover(bool isOver) {
		if(isOver) {
			GuiGlobals.Instance.Show2DTooltip(_displayName, HelperGlobals.Instance.GetExtraCameraWorldPos());
		} else {

			GuiGlobals.Instance.ForceHide2DTooltip();
		}
	}
}
