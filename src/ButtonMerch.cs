/*
 * Sells one item in either the restaurant or the boutique, as chosen by SetType. Releasing a
 * press, once the matching shop is unlocked, prices the item, asks for confirmation and pauses the
 * shop. Declining, or trying to buy, closes the prompt and unpauses. A successful purchase charges
 * gold, then stores the item or adds the outfit, and hides the button. Hovering shows the item's
 * name.
 */
using UnityEngine;

public class ButtonMerch : MonoBehaviour {
	
	protected string _id;
	protected string _spriteId;
	protected tk2dSprite _sprite;
	private int _currentCost;
	protected Constants.DungeonEffect _dEffect = Constants.DungeonEffect.Restaurant;

	// Use this for initialization
	void Awake () {
		_sprite = transform.GetComponent<tk2dSprite>();
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SetType(Constants.DungeonEffect dEff) {
		_dEffect = dEff;
	}

	public void SetGraphic(string sprite) {
		if (sprite != null) {
			_sprite.SetSprite(sprite);
			_sprite.GetComponent<BoxCollider>().enabled = false;
			_sprite.gameObject.SetActive(true);
		} else {
			_sprite.SetSprite("qmark00");
			_sprite.gameObject.SetActive(false);
		}
	}

	public void SetId(string name) {
		_id = name;
	}

	public void SetItemAndSprite(string id, string sprite, bool update = false) {
		_id = id;
		_spriteId = sprite;
		if (_spriteId != null && update) {
			_sprite.SetSprite(_spriteId);
		}
	}


	private void _OnDontPurchase() {
		GuiGlobals.Instance.ShowSimpleOptionMessage(string.Empty,false);
		GuiGlobals.Instance.UnpauseShop();
	}
	
	private void _OnPurchaseTry() {
		this._OnDontPurchase();
		// Only boutique outfits are checked for ownership; restaurant items can be bought again
		// and again.
		if (_dEffect == Constants.DungeonEffect.Boutique && PlayerGlobals.Instance.DoesOutfitExist(_id)) {
			GuiGlobals.Instance.ShowSimpleMessage("You already own this",true);
			return;
		}
		
		if (!PlayerGlobals.Instance.SubtractGold(_currentCost)) {
			GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(",true);
		}
		else {
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.PRIZE_FAST);
			if (_dEffect == Constants.DungeonEffect.Boutique) {
				PlayerGlobals.Instance.AddOutfit(_id);
			}
			if (_dEffect == Constants.DungeonEffect.Restaurant) {
				PlayerGlobals.Instance.AddItemToStorage(_id);
			}
			// Clearing the id and cost and deactivating the button stops the same item from being
			// sold twice until it is set up again.
			_id = null;
			_currentCost = 0;
			this.gameObject.SetActive(false);
		}
	}

	private void OnPress(bool isPressed) {
		if (!GuiGlobals.Instance.IsWorldStarted()) return;

		if (!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.open_restaurant) && _dEffect == Constants.DungeonEffect.Restaurant) {
			GuiGlobals.Instance.ShowSimpleMessage("This seems to be unavailable at the moment...",true);
			return;
		}
		if (!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.open_boutique) && _dEffect == Constants.DungeonEffect.Boutique) {
			GuiGlobals.Instance.ShowSimpleMessage("This seems to be unavailable at the moment...",true);
			return;
		}

		if (isPressed) {
			
		} else {
			string _msgSimple = string.Empty;
			if (_dEffect == Constants.DungeonEffect.Restaurant) {
				EquipmentData _g = DataGlobals.Instance.GetEquipmentById(_id);
				// A restaurant price is ten times the item cost, rounded, so a cost of 2.4 gives
				// 24 G.
				_currentCost = Mathf.RoundToInt(_g.GetCost() * 10.0f);
				_msgSimple = "Do you want to buy [B8FFC1]" + _g.name + "[-] for [e68f8f]" + _currentCost.ToString("n0") + "[-] G?";
			} else if (_dEffect == Constants.DungeonEffect.Boutique) {
				DecorationData _d = DataGlobals.Instance.GetDecorationData(_id);
				_currentCost = _d.GetCost();
				_msgSimple = "Do you want to buy [B8FFC1]" + _d.name + "[-] for [e68f8f]" + _currentCost.ToString("n0") + "[-] G?";
			}
			// The prompt appears only when one of the two effects built a message, but the shop is
			// paused either way.
			if (_msgSimple != string.Empty)
				GuiGlobals.Instance.ShowSimpleOptionMessage(_msgSimple,true,this._OnPurchaseTry,this._OnDontPurchase);
			GuiGlobals.Instance.PauseShop();
		}
	}

	private void OnHover(bool isOver) {
		string _hoverMsg = string.Empty;
		if (isOver) {
			if (_dEffect == Constants.DungeonEffect.Restaurant && DataGlobals.Instance.GetEquipmentById(_id) != null) {
				EquipmentData _g = DataGlobals.Instance.GetEquipmentById(_id);
				int _currentCost = Mathf.RoundToInt(_g.GetCost() * 10.0f);
				_hoverMsg = _g.name;
			} else if (_dEffect == Constants.DungeonEffect.Boutique) {
				DecorationData _d = DataGlobals.Instance.GetDecorationData(_id);
				_hoverMsg = _d.name;
			}
			if (_hoverMsg != string.Empty)
				GuiGlobals.Instance.Show2DTooltip(_hoverMsg,HelperGlobals.Instance.GetExtraCameraWorldPos(new Vector3(0,8,0)));
		} else {
			GuiGlobals.Instance.ForceHide2DTooltip();
		}
	}

	/// <summary>
	/// Every disable, not just a purchase, drops the item and its price.
	/// </summary>
	private void OnDisable() {
		_id = null;
		_currentCost = 0;
	}
}
