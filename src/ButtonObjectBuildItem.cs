/*
 * A list button for buildable or sellable items. Awake finds its Name, Cost, Sprite and Graphic
 * children, wires the button click, and then one of the Initialize overloads fills it in. The cost
 * and level overloads go through _InitInternal, which stores the id, duration, callback and
 * category and looks up the description, and then they call the _OnInitialize hook. The product
 * overload and InitializeCraft set the labels and image directly. A left-mouse click reports id,
 * level and duration to the stored callback. Hover either forwards to GuiGlobals or shows a
 * tooltip built from the fixture's description and effects.
 */
using UnityEngine;

public class ButtonObjectBuildItem : MonoBehaviour {
	protected CustomCallbackStringIntFloat _callback;
	protected UIButton _uiButton;
	protected tk2dSprite _graphic;
	protected UISprite _btnBg;
	protected string _id;
	protected string _desc;
	protected float _dur;
	protected UILabel _name;
	protected UILabel _cost;
	protected UISprite _sprite;
	protected Transform _spriteCheck;
	/// <summary>
	/// Sent with every click. It stays 1 unless the level overload of Initialize sets it.
	/// </summary>
	protected int _level = 1;
	/// <summary>
	/// Picks the hover branch. Only the two overloads that go through _InitInternal change it.
	/// </summary>
	protected Constants.RewardCategory _category = Constants.RewardCategory.Fixture;
	//==============================
	// External calls
	//==============================
	public virtual void _OnAwake() { }// Child override this
	//==============================
	// Mono
	//==============================	
	void Awake() {
		_uiButton = transform.GetComponent<UIButton>() as UIButton;
		EventDelegate.Add(_uiButton.onClick, _OnClick);
		_btnBg = transform.GetComponent<UISprite>();
		_name = transform.Find("Name").GetComponent<UILabel>();
		_cost = transform.Find("Cost").GetComponent<UILabel>();
		_sprite = transform.Find("Sprite").GetComponent<UISprite>();
		_spriteCheck = _sprite.transform.Find("Check");
		_graphic = transform.Find("Graphic").GetComponent<tk2dSprite>();
		// Runs after every child lookup, so overrides can rely on these fields being set.
		_OnAwake();
	}

	// Update is called once per frame
	void Update () {
		
	}
	//==============================
	// External calls
	//==============================
	public virtual void _OnInitialize() { } // Child override this

	/// <summary>
	/// Shared by the cost and level overloads. A non-null sprite name hides the UISprite and shows
	/// the image on the tk2d graphic instead, offset by the bounds' extents: extents of (20, 15)
	/// put the graphic at (-20, -15), with its z kept.
	/// </summary>
	void _InitInternal(string id, string name, float dur, string sprite, Constants.RewardCategory cat, CustomCallbackStringIntFloat cb) {
		_id = id;
		_name.text = name;
		_dur = dur;
		if(sprite != null) {
			_sprite.name = sprite;
			_sprite.MakePixelPerfect();
			_sprite.gameObject.SetActive(false);
			_graphic.spriteId = _graphic.GetSpriteIdByName(sprite);
			Bounds b = _graphic.GetBounds();
			_graphic.transform.localPosition = new Vector3(-b.extents.x, -b.extents.y, _graphic.transform.localPosition.z);
		}
		_callback = cb;
		_category = cat;
		// The description is only read on hover. Categories other than Equipment and Fixture fall
		// back to fixed text.
		switch(_category) {
			case Constants.RewardCategory.Equipment:
				_desc = DataGlobals.Instance.GetEquipmentById(id).desc;
				break;
			case Constants.RewardCategory.Fixture:
				_desc = DataGlobals.Instance.GetFixtureById(id).desc;
				break;
			default:
				_desc = "No description found";
				break;
		}
	}

	public void Initialize(string id, string name, float dur, string cost, string sprite, Constants.RewardCategory cat, CustomCallbackStringIntFloat cb) {
		// The cost string is inserted as given, followed by " Gold".
		_cost.text = string.Format("{0:n0} Gold", cost);
		_InitInternal(id, name, dur, sprite, cat, cb);
		_OnInitialize();
	}

	public void Initialize(string id, int level, string name, float dur, string sprite, Constants.RewardCategory cat, CustomCallbackStringIntFloat cb) {
		// Set before _InitInternal so the click callback carries this level. The cost label shows
		// it as "Lv. n".
		_level = level;
		_cost.text = string.Format("Lv. {0}", _level);
		_InitInternal(id, name, dur, sprite, cat, cb);
		_OnInitialize();
	}

	/// <summary>
	/// Product overload. It skips _InitInternal and _OnInitialize, so the callback, category,
	/// duration and level keep their earlier values. It expects a child named Tiled.
	/// </summary>
	public void Initialize(string id, string name, string desc, string cost, tk2dSpriteCollectionData collection, string sprite, Constants.ProductCategory cat, bool tiled=false, bool quest=false) {
		_id = id;
		_name.text = name;
		SetDescription(desc);
		_cost.text = cost;
		tk2dTiledSprite tiled_sprite = transform.Find("Tiled").GetComponent<tk2dTiledSprite>();
		// With a tk2d collection, the image goes to the tiled sprite or the graphic. Without one,
		// it goes to the UISprite by name.
		if(collection != null) {
			_sprite.gameObject.SetActive(false);
			if(tiled) {
				_graphic.gameObject.SetActive(false);
				tiled_sprite.SetSprite(collection, sprite);
				tiled_sprite.gameObject.SetActive(true);
			} else {
				tiled_sprite.gameObject.SetActive(false);
				_graphic.SetSprite(collection, sprite);
				Bounds b = _graphic.GetBounds();
				// Decor keeps scale 1 at a fixed spot, and Drink uses scale 2 at a fixed left
				// offset. Other categories use scale 2, centered from the bounds read above.
				if( Constants.ProductCategory.Decor == cat) {
					_graphic.scale = new Vector3(1f, 1f, 1f);
					_graphic.transform.localPosition = new Vector3(8f, 6f, _graphic.transform.localPosition.z);
				} else if ( Constants.ProductCategory.Drink == cat ){
					_graphic.scale = new Vector3(2f, 2f, 2f);
					_graphic.transform.localPosition = new Vector3(-70f, 0f, _graphic.transform.localPosition.z);
					_graphic.gameObject.SetActive(true);
				} else {
					_graphic.scale = new Vector3(2f, 2f, 2f);
					_graphic.transform.localPosition = new Vector3(-b.extents.x, -b.extents.y, _graphic.transform.localPosition.z);
					_graphic.gameObject.SetActive(true);
				}
				_graphic.gameObject.SetActive(true);
			}
		} else {
			_graphic.gameObject.SetActive(false);
			tiled_sprite.gameObject.SetActive(false);
			_sprite.spriteName = sprite;
			_sprite.MakePixelPerfect();
			// Among Other products only these four sprite names are doubled, while every non-Other
			// category is shown at scale 2.
			if( cat == Constants.ProductCategory.Other) {
				if(sprite == "village00" || sprite == "bulb01" || sprite == "StarStat" || sprite == "StarStat2"){
					_sprite.transform.localScale = new Vector3(2, 2, 2);
				} else {
					_sprite.transform.localScale = new Vector3(1, 1, 1);
				}
			} else {
				_sprite.transform.localScale = new Vector3( 2, 2, 2 );
			}
			_sprite.gameObject.SetActive(true);
			if(_spriteCheck != null) {
				_spriteCheck.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Looks the sprite up by name in the graphic's current collection and leaves the callback and
	/// category unchanged.
	/// </summary>
	public void InitializeCraft(string id, string name, string desc, string cost, string sprite) {
		_id = id;
		_name.text = name;
		SetDescription(desc);
		_cost.text = cost;
		_graphic.SetSprite(sprite);
		_graphic.gameObject.SetActive(true);
	}

	void _OnClick() {
		// NGUI reports the left mouse button as touch id -1, so touches and other mouse buttons do
		// nothing here.
		if(UICamera.currentTouchID == -1) {
			if (_callback != null) {
				_callback.Invoke(_id, _level, _dur);
			}
		}
	}

	//==============================
	// Setters
	//checks for null GOs
	//==============================
	public void SetDescription(string desc) {
		// Items without a Description child skip the text without error.
		if(transform.Find("Description") == null) {
			return;
		}
		transform.Find("Description").GetComponent<UILabel>().text = desc;
	}

	void OnHover(bool isOver) {
		if(isOver) {
			// Equipment is checked first in any mode. Fixtures get the build preview and gold tint
			// only while the menu is in Build mode.
			if( _category == Constants.RewardCategory.Equipment) {
				GuiGlobals.Instance.OnHoverSelect(_id, true);
			} else if( GuiGlobals.Instance.GetMode() == Constants.MenuButton.Build &&  _category == Constants.RewardCategory.Fixture) {
				GuiGlobals.Instance.OnHoverBuild(_id, _level, true);
				_btnBg.color = HelperGlobals.Instance.HexToColor("FFE48E");
			} else {// Build preview mode
				// Reached by fixtures outside Build mode and by other categories. A null fixture
				// leaves only the description in the tooltip.
				FixtureData fix = DataGlobals.Instance.GetFixtureById(_id);
				string msg = string.Format("^c336f{0}", _desc);
				if(fix != null) {
					for(int i=0;i< fix.GetEffects().Count; i++) {
						// The header is added once, before the first effect, so a fixture with no
						// effects shows just its description.
						if( i == 0) {
							msg +=  string.Format("\n^cffffShelf Bonuses:");
						}
						SkillData skill = DataGlobals.Instance.GetSkillData(fix.GetEffects()[i]);
						msg += string.Format("\n^c336f+{0}",skill.name);
					}
				}
				GuiGlobals.Instance.Show2DTooltip(msg, HelperGlobals.Instance.GetExtraCameraWorldPos());
			}
		} else {
			// In Build mode, leaving the button keeps the tint and tooltip so the build preview
			// stays visible.
			if( GuiGlobals.Instance.GetMode() == Constants.MenuButton.Build ) {
				return;
			}
			_btnBg.color = Color.white;
			GuiGlobals.Instance.ForceHide2DTooltip();
		}
	}

	void OnDisable() {
		// Ensures a tooltip opened by this button does not stay up after the button is disabled.
		GuiGlobals.Instance.ForceHide2DTooltip();
	}
}
