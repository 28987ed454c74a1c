using UnityEngine;

/// <summary>
/// The shop's bulk bin: a click opens its menu (GuiGlobals opens it only in setup).
/// </summary>
public class BulkBinObject : MonoBehaviour {

	private void OnPress(bool isPressed) {
		if(isPressed) {}
		else {
			GuiGlobals.Instance.ShowBulkBinMenu();
		}
	}
}
