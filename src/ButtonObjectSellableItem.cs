/*
 * Adds a quantity label to the build item. _OnAwake finds the Qty child, and after the cost or
 * level Initialize, the _OnInitialize hook shows the stored quantity, for example "x5" for five.
 */
using UnityEngine;

public class ButtonObjectSellableItem : ButtonObjectBuildItem {
	UILabel _qty;
	//==============================
	//==============================
	public override void _OnAwake() {
		_qty = transform.Find("Qty").GetComponent<UILabel>();
	}
	//==============================
	//==============================
	public void SetBinQty() {
		// Shows the bulk bin count instead. It reads _id, so call it after Initialize.
		_qty.text = string.Format("x{0}",PlayerGlobals.Instance.GetBulkBinItemQuantity(_id));
	}
	//==============================
	//==============================
	public override void _OnInitialize() {
		_qty.text = string.Format("x{0}",PlayerGlobals.Instance.GetStoredItemQuantity(_id));
	}
}
