/*
 * One cell of a placement grid. It tracks how many shelf objects overlap it and which one owns it,
 * and shows the count as "OCC:n" or "EMP:n". PutItem and RemoveItem must be called in pairs per
 * overlapping object. The first allowed item on an empty cell becomes owner, and the cell empties
 * only when the count returns to zero. Drag events from fixtures are forwarded to callbacks with
 * the cell coordinates.
 */
using UnityEngine;

public class GridObject : MonoBehaviour {
	PointInt _point;

	BoxCollider _collider;
	GameObject _collidedObject;

	GenericCallbackDouble<int> _dragOverCallback;
	GenericCallbackDouble<int> _dragOutCallback;

	tk2dTextMesh _textMesh;
	tk2dSlicedSprite _outline;
	tk2dSlicedSprite _aura;

	/// <summary>
	/// The number of objects placed over this cell, owner included; it can exceed one while items
	/// overlap.
	/// </summary>
	int _numObjects = 0;
	ShelfObject _itemData = null;
	bool _isEmpty = true;

	void Awake() {
		_collider = GetComponent<BoxCollider>();
		_outline = GetComponent<tk2dSlicedSprite>();
		_aura = transform.Find("Aura").GetComponent<tk2dSlicedSprite>();
		_textMesh = transform.Find("TextMesh").GetComponent<tk2dTextMesh>();
	}

	public void Initialize(int col, int row, GenericCallbackDouble<int> dragOver, GenericCallbackDouble<int> dragOut) {
		int cellSize = 20;
		_outline.dimensions = new Vector2(cellSize, cellSize);
		SetColor(Color.white, 0f);
		SetCoords(col, row);
		EnableCollider(false);
		ShowAura(false);
		_dragOverCallback = dragOver;
		_dragOutCallback = dragOut;
	}

	public void ShowAura(bool b = true) {
		_aura.gameObject.SetActive(b);
	}

	public void EnableCollider(bool b) {
		_collider.enabled = b;
	}

	public void SetColor(Color c, float alpha) {
		_outline.color = new Color(c.r, c.g, c.b, alpha);
	}

	public void Reset() {
		SetColor(Color.white, 0f);
		ShowAura(false);
	}

	public bool PutItem(ShelfObject itemData, bool force = false) {
		// An occupied cell still counts the newcomer, so later RemoveItem calls stay balanced, but
		// it reports failure.
		if (!_isEmpty) {
			_numObjects++;

			WriteNumItems();

			return false;
		} else {
			// The row check applies only to empty cells; rejected items here are counted but do not
			// own the cell.
			if (!itemData.IsGridRowAllowed(_point.y)) {
				_numObjects++;

				WriteNumItems();

				return false;
			}

			_numObjects++;
			_itemData = itemData;
			_isEmpty = false;

			_ChangeTextColor(Color.magenta);

			WriteNumItems();
			return true;
		}
	}

	/// <summary>
	/// Allowed when the cell is empty or held only by this same item, and the item accepts this
	/// cell's row.
	/// </summary>
	public bool IsGridAllowed(ShelfObject item) {
		if (_isEmpty || IsSelf(item)) {
			if (item.IsGridRowAllowed(_point.y)) {
				return true;
			}
		}

		return false;
	}

	public ShelfObject GetItemData() {
		return _itemData;
	}

	void _ChangeTextColor(Color c)
	{
	}

	public bool RemoveItem() {
		_numObjects--;

		// At zero or below the owner is cleared; a negative count is logged as a warning but kept.
		if (_numObjects <= 0) {
			if (_numObjects < 0) {
				HelperGlobals.Instance.SendMessage(string.Format("Warning: Negative Item at Grid Point  ({0},{1})", _point.x, _point.y), Constants.DebugType.Warning);
			}

			_itemData = null;
			_isEmpty = true;

			_ChangeTextColor(Color.cyan);
		}

		WriteNumItems();

		return _isEmpty;
	}

	public bool IsEmpty() {
		return _isEmpty;
	}

	public bool IsSelf(ShelfObject itemData) {
		// True only when the item owns the cell and nothing else overlaps it.
		if (itemData == _itemData && _numObjects == 1) {
			return true;
		}
		return false;
	}

	public void SetCoords(int x, int y) {
		_point.x = x;
		_point.y = y;

		_textMesh.text = string.Format("({0},{1})", _point.x, _point.y);
	}

	public void WriteNumItems() {
		string desc = "OCC";
		if (_isEmpty) {
			desc = "EMP";
		}
		_textMesh.text = string.Format("{0}:{1}",desc, _numObjects);
	}

	public PointInt GetCoords() {
		return _point;
	}

	void OnPress(bool isPressed) {
		if (isPressed) {
		} else {
			HelperGlobals.Instance.SendMessage(string.Format("Clicked on Grid Square ({0},{1})", _point.x, _point.y), Constants.DebugType.Message);
		}
	}

	void OnDragOver(GameObject draggedObject) {
		// Only objects tagged Fixture trigger drag-over, while drag-out fires for any object.
		if (draggedObject.tag != "Fixture") {
			return;
		}

		if (_dragOverCallback != null) {
			_dragOverCallback.Invoke(_point.x, _point.y);
		}
	}

	void OnDragOut(GameObject draggedObject) {
		if (_dragOutCallback != null) {
			_dragOutCallback.Invoke(_point.x, _point.y);
		}
	}

	void OnTriggerEnter(Collider other) {

	}

	void OnTriggerStay(Collider other) {

	}

	void OnTriggerExit(Collider other) {

	}

}
