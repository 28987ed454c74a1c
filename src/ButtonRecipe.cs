/*
 * A recipe entry. SetInfo finds its Name, Cost and Sprite children, fills them, stores the click
 * and hover callbacks and wires the button click, so it must run before the button is used. Click
 * and hover both report the recipe id.
 */
using UnityEngine;

public class ButtonRecipe : MonoBehaviour {
	string _id;
	GenericCallback<string> _clickCallback;
	GenericCallback<string> _hoverCallback;
	UILabel lblName;
	UILabel lblCost;
	UISprite sprite;
	UIButton button;
	//==============================
	//==============================
	void _Initialize() {
		lblName = transform.Find("Name").GetComponent<UILabel>();
		lblCost = transform.Find("Cost").GetComponent<UILabel>();
		sprite = transform.Find("Sprite").GetComponent<UISprite>();
		button = transform.GetComponent<UIButton>();
	}

	public void SetInfo(string id, string name, string cost, string spriteName, GenericCallback<string> clickCallback, GenericCallback<string> hoverCallback=null) {
		_Initialize();
		_id = id;
		RecipeData recipe = DataGlobals.Instance.GetRecipeData(_id);
		lblName.text = name;
		lblCost.text = cost;
		sprite.spriteName = spriteName;
		sprite.MakePixelPerfect();
		_clickCallback = clickCallback;
		EventDelegate.Add(button.onClick, _OnClick);
		_hoverCallback = hoverCallback;
	}
	//==============================
	//==============================
	void _OnClick() {
		if(_clickCallback != null) {
			_clickCallback.Invoke(_id);
		}
	}

	void OnHover(bool isOver) {
		if(isOver) {
			if(_hoverCallback != null) {
				_hoverCallback.Invoke(_id);
			}
		} else {
			// Leaving hides the shared tooltip even when no hover callback was given.
			GuiGlobals.Instance.ForceHide2DTooltip();
		}
	}
	void OnPress(bool isPressed) {
	}
}
