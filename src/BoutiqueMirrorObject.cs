/*
 * A shop-scene object that opens the closet menu in boutique mode and pauses the shop when the
 * press is released. This only happens once the boutique unlock is reached.
 */
using UnityEngine;

public class BoutiqueMirrorObject : MonoBehaviour {

	private void Awake() {}
	
	// Use this for initialization
	private void Start() {
		this._Initialize();
	}
	
	private void _Initialize() {}
	
	// Update is called once per frame
	private void Update() {}

	private void OnPress(bool isPressed) {
		// The unlock check runs before the isPressed test, so a locked mirror shows the message on
		// both press and release.
		if(!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.open_boutique)) {
			GuiGlobals.Instance.ShowSimpleMessage("This seems to be unavailable at the moment...", true, null, null);
			return;
		}

		if(isPressed) {}
		else {
			GuiGlobals.Instance.ShowClosetMenu(Constants.ClosetMode.Boutique);
			GuiGlobals.Instance.PauseShop();
		}
	}
}
