/*
 * Item picker over the player's stored items, shared by several game modes. It stocks shop
 * shelves, equips weapons and armor, sets training and dungeon items, plants seeds, and picks a
 * mission item through a callback. _Repopulate builds the visible list from storage using the
 * current category tab, the special category, the ingredient toggle and the global mode. OnClickId
 * and _OnClickRemove branch on the same mode and categories to decide what a choice does. Callers
 * set the menu up before opening through SetCategory, SetSenderAndPosition, SetCallback or the
 * Enable methods, and _OnClose resets that setup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ContainerSelectItemMenu : BaseWindow
{
//=============================================================================
// FIELDS
//=============================================================================
    public GameObject SellableItem;

    private UIButton _removeButton;
    private UIButton _adjustButton;
	private UIButton _polishButton;

    private Transform _buttonsTop;
	private Transform _panelSellables;
    private UILabel _effectsLabel;
    private ButtonObjectBuildItem _buttonFocus;
	private Transform _panelInfo;
    private UITable _table;

    /// <summary>
    /// One button per SellablesCategory value, stored at the index equal to that value, so the
    /// enum's values must run 0, 1, 2 and so on.
    /// </summary>
    private List<ButtonObject> _sellButtons; 

    private ShelfObject _currentShelf;
    private ShelfItemObject  _currentShelfItem;
    private PointInt _currentClickPos;
    GenericCallback<string> _selectCallback;
    private string _currentItem;
    
    private Constants.SellablesCategory _currentCategory;
    /// <summary>
    /// None for ordinary use; Buff and Seed narrow the list and change what a click does.
    /// </summary>
    private Constants.SpecialCategory _specialCat;
    /// <summary>
    /// Planting target for seed mode; -1 when unset.
    /// </summary>
    private int _seedPosition = -1;

    private UIToggle _ingredientToggle;

//=============================================================================
// CORE METHODS
//=============================================================================
    public override void _OnOpen()
    {
        _Repopulate();

        _effectsLabel.text = string.Empty;
        _buttonFocus.gameObject.SetActive(false);
        // The category tabs are hidden in training, in the dungeon and whenever a special category
        // is set; otherwise the current tab is disabled to mark it as selected and the others are
        // enabled.
        if (GuiGlobals.Instance.GetMode() == Constants.MenuButton.Training
            || GuiGlobals.Instance.GetMode() == Constants.MenuButton.Dungeon
            || _specialCat != Constants.SpecialCategory.None)
        {
            _buttonsTop.gameObject.SetActive (false);
        }
        else 
        {
            foreach (int i in Enum.GetValues(typeof(Constants.SellablesCategory)))
            {
                if (_currentCategory == (Constants.SellablesCategory)i)
                {
                    _sellButtons[i].Enable(false);
                }
                else
                {
                    _sellButtons[i].Enable(true);
                }
            }
            _buttonsTop.gameObject.SetActive (true);
        }
        base._OnOpen();
    }

	public override void _OnAwake()
	{
        _ingredientToggle = transform.Find("IngredientToggle").GetComponent<UIToggle>();
        EventDelegate.Add(_ingredientToggle.onChange, new EventDelegate.Callback(_OnIngredientToggleChange));
	}

    public override void _OnStart()
    {
		base._OnStart();
		
        _buttonsTop = base.transform.Find("TopGrid");
        _sellButtons = new List<ButtonObject>();
        // The saved value is 1 for on and 0 for off; without a saved key the toggle keeps the
        // value set in the scene.
        if (PlayerPrefs.HasKey("IngredientToggle"))
        {
            if (PlayerPrefs.GetInt("IngredientToggle") > 0)
            {
                _ingredientToggle.value = true;
            }
            else
            {
                _ingredientToggle.value = false;
            }
        }

        foreach (int i in Enum.GetValues(typeof(Constants.SellablesCategory)))
		{
            ButtonObject button = _buttonsTop.Find("CategoryTextButton"+i).GetComponent<ButtonObject>();

            // NGUI calls the method of this name through reflection and passes parameters[0], so
            // each tab reports its own category; renaming _OnCategoryClicked breaks the tabs.
            EventDelegate myEventDel = new EventDelegate(this, "_OnCategoryClicked");
            myEventDel.parameters[0] = new EventDelegate.Parameter((Constants.SellablesCategory)i);
            EventDelegate.Add(button.onClick, myEventDel);

            // The starting category's tab is disabled to show it as selected.
            if (_currentCategory == (Constants.SellablesCategory)i)
            {
                button.Enable(false);
            }
            _sellButtons.Insert(i, button);
        }

        _panelSellables = base.transform.Find("Panel_SelectItemScrollview");
        _table = _panelSellables.Find("Table").GetComponent<UITable>();

        _removeButton = transform.Find("RemoveButton").GetComponent<UIButton>();
        EventDelegate.Add(_removeButton.onClick, new EventDelegate.Callback(_OnClickRemove));

        _adjustButton = transform.Find("AdjustButton").GetComponent<UIButton>();
        // The adjust button starts hidden; item clicks place items on a shelf only after
        // EnableButtons(true) shows it.
        _adjustButton.gameObject.SetActive(false);

        _polishButton = transform.Find("PolishButton").GetComponent<UIButton>();
        EventDelegate.Add(_polishButton.onClick, new EventDelegate.Callback(_OnClickPolish));

		_panelInfo = base.transform.Find("Panel_SelectInfoScrollview");
        _buttonFocus = _panelInfo.Find("Item").GetComponent<ButtonObjectBuildItem>();
        _effectsLabel = _panelInfo.Find("Effects").GetComponent<UILabel>();

		Close();
    }

    public void SetCallback(GenericCallback<string> cb)
    {
        _selectCallback = cb;
    }

    protected void _OnIngredientToggleChange()
    {
        // The choice is saved so it carries over between sessions, then the list is rebuilt.
        if (_ingredientToggle.value == true)
        {
            PlayerPrefs.SetInt("IngredientToggle", 1);
        }
        else
        {
            PlayerPrefs.SetInt("IngredientToggle", 0);
        }
        _Repopulate();
    }

    private void _OnCategoryClicked(Constants.SellablesCategory menuItem)
    {
        ChangeCategory(menuItem);
    }

    public void SetCategory(Constants.SellablesCategory newCat, Constants.SpecialCategory specialCat, int seedPos)
    {
        // ChangeCategory rebuilds the list before _specialCat is updated, and it does nothing at
        // all when the category is unchanged.
        ChangeCategory(newCat);
        _specialCat = specialCat;

        // Seed mode hides Remove; Buff and None leave the button as it was.
        if (_specialCat == Constants.SpecialCategory.Seed)
        {
            _seedPosition = seedPos;
            _removeButton.gameObject.SetActive(false);
        }
    }

    private void ChangeCategory(Constants.SellablesCategory newCategory)
    {
        // Choosing the current tab again skips the rebuild.
        if (_currentCategory == newCategory)
        {
            return;
        }
        _currentCategory = newCategory;
        // In the dungeon the tabs stay hidden even when the category changes.
        if (GuiGlobals.Instance.GetMode() == Constants.MenuButton.Dungeon)
        {
            _buttonsTop.gameObject.SetActive(false);
        }
        else
        {
			foreach (int i in Enum.GetValues(typeof(Constants.SellablesCategory)))
			{
				if (_currentCategory == (Constants.SellablesCategory)i)
				{
					_sellButtons[i].Enable(false);
				}
				else
				{
					_sellButtons[i].Enable(true);
				}
			}
            _buttonsTop.gameObject.SetActive(true);
        }
        _Repopulate();
    }

    private void _Repopulate()
    {
        // Each rebuild destroys every earlier entry, then walks storage in the order
        // GetStoredItems returns.
        HelperGlobals.Instance.DestroyAllChildren(_table.transform);

        foreach ( string id in PlayerGlobals.Instance.GetStoredItems() )
        {            
            if ( PlayerGlobals.Instance.GetStoredItemQuantity(id) <= 0 )
            {                
                continue;
            }
            if (id == null || id == String.Empty)
            {
                continue;
            }

            EquipmentData data = DataGlobals.Instance.GetEquipmentById(id);
            // Filters run in order, and any match skips the item. In the dungeon with Buff, only
            // "buff" items remain; without Buff and on the Other tab, only "consumable" and
            // "craft" items remain. For example, a "buff" item on the dungeon Other tab is dropped
            // here, while a "consumable" goes on to the tab check.
            if ( GuiGlobals.Instance.GetMode() == Constants.MenuButton.Dungeon 
                && _specialCat == Constants.SpecialCategory.Buff
                && data.secondary_category != "buff" )
            {
                continue;
            }
            if ( GuiGlobals.Instance.GetMode() == Constants.MenuButton.Dungeon 
                && _specialCat != Constants.SpecialCategory.Buff 
                && data.secondary_category != "consumable" 
                && data.secondary_category != "craft" 
                && _currentCategory == Constants.SellablesCategory.Other)
            {
                continue;
            }
            // Seed mode keeps only "seed" items, whatever the mode.
            if (_specialCat == Constants.SpecialCategory.Seed 
                    && data.secondary_category != "seed")
            {
                continue;
            }

            // The All tab lets every category through.
            if ( _currentCategory != Constants.SellablesCategory.All
                && data.GetCategoryEnum() != _currentCategory )
            {
                continue;
            }

            // With the toggle off, ingredient pieces are left out of the list.
            if(_ingredientToggle.value == false 
                && data.puzzle_category == Constants.PieceType.e0_1x1_ingredient )
            {
                continue;
            }

            GameObject go = NGUITools.AddChild(_table.gameObject, SellableItem);
            ButtonObjectSellableItem item = go.GetComponent<ButtonObjectSellableItem>();
			float duration = 1.0f;
            // Key items are listed but get no click callback and have the component disabled, so
            // they cannot be chosen.
            if ( data.secondary_category == "key_item" )
            {
                item.Initialize(id, data.name, duration, data.GetCost().ToString(), data.sprite, Constants.RewardCategory.Equipment, null );
                item.enabled = false;
            }
            else 
            {
                item.Initialize(id, data.name, duration, data.GetCost().ToString(), data.sprite, Constants.RewardCategory.Equipment, new CustomCallbackStringIntFloat( OnClickId ) );
            }
        }
    
    
        // Asks the table to lay out the new children.
        _table.repositionNow = true;
    }

    public void EnableBackOnly()
    {
        // Only the label of the inherited back button changes; _OnClose sets it back to "DONE" in
        // mission mode.
        _backButton.transform.Find("Label").GetComponent<UILabel>().text = "CANCEL";
    }
    public void EnableButtons(bool b = true)
    {
        _removeButton.gameObject.SetActive(b);
        _adjustButton.gameObject.SetActive(b);
    }
    /// <summary>
    /// Remove is shown and enabled while adjust is hidden, so the shelf-placing branch of OnClickId
    /// does not run.
    /// </summary>
    public void EnableCancelButtonOnly()
    {
        _removeButton.gameObject.SetActive(true);
        _removeButton.isEnabled = true;
        _adjustButton.gameObject.SetActive(false);
    }

//=============================================================================
// EVENT MEMBERS
//=============================================================================
    void OnClickId(string id, int level, float dur)
    {
        Constants.MenuButton mode = GuiGlobals.Instance.GetMode();
            
        // Seed mode is checked before the game mode, so it plants in any mode; storage loses one
        // seed only when planting succeeds.
        if (_specialCat == Constants.SpecialCategory.Seed )
        {              
            if (GuiGlobals.Instance.PlantSeed(id, _seedPosition) == true)
            {
                PlayerGlobals.Instance.RemoveItemFromStorage(id, 1);
            }
            Close();
        }
        else if( mode == Constants.MenuButton.Training )
        {
            EquipmentData data = DataGlobals.Instance.GetEquipmentById(id);
            // Weapons and armor are equipped and close the menu; any other item becomes the
            // training item at the clicked level, and the menu stays open.
            switch (data.GetCategoryEnum())
            {
                case Constants.SellablesCategory.Weapon:
                {
                    PlayerGlobals.Instance.SetSelfWeapon(id);
                    GuiGlobals.Instance.RefreshEquipment(Constants.SellablesCategory.Weapon, Constants.MenuButton.Training);
                    Close();
                    break;
                }
                case Constants.SellablesCategory.Armor:
                {
                    PlayerGlobals.Instance.SetSelfArmor(id);
                    GuiGlobals.Instance.RefreshEquipment(Constants.SellablesCategory.Armor, Constants.MenuButton.Training);
                    Close();
                    break;
                }
                default:
                GuiGlobals.Instance.SetTrainingItem(id, level);
                break;
            }

        }
        else if( mode == Constants.MenuButton.Dungeon )
        {
            if (_specialCat == Constants.SpecialCategory.Buff )
            {
                PlayerGlobals.Instance.SetDungeonItem(id, level);
            }
			else
            {
                // With no special category the current tab decides; on the All tab none of these
                // cases match, and the menu closes with nothing chosen.
                switch (_currentCategory)
                {
                    case Constants.SellablesCategory.Other:
                        PlayerGlobals.Instance.AddItemBrought(id, level);
                        break;
                    case Constants.SellablesCategory.Weapon:
                        PlayerGlobals.Instance.SetSelfWeapon(id);
                        break;
                    case Constants.SellablesCategory.Armor:
                        PlayerGlobals.Instance.SetSelfArmor(id);
                        break;
                }
            }
            Close();
        }
        else if( mode == Constants.MenuButton.Mission )
        {
            // The id is kept until the confirmation's yes button runs _OnSelectItem; _OnClose
            // clears it.
            _currentItem = id;
            GuiGlobals.Instance.ShowSimpleOptionMessage( "Select this item?", true, 
                new VoidCallback( _OnSelectItem ), null );
        }
        else if ( _removeButton.gameObject.activeSelf 
		    && _adjustButton.gameObject.activeSelf )
        {
			// In shop use, a click reaches this branch only after SetSenderAndPosition has shown
			// both buttons; the id goes to AddOrReplaceItem at the clicked position.
			_currentShelf.AddOrReplaceItem(id, _currentClickPos, 1.0f);
            Close();
        }
    }

    protected void _OnSelectItem()
    {
        if( _selectCallback != null )
        {
            // The callback from SetCallback receives the chosen id; when none was set, only the
            // message is hidden.
            _selectCallback(_currentItem);
        }

        GuiGlobals.Instance.HideMissionMessage();
        Close();
    }
    private void _OnClickRemove()
    {                        
        // Remove mirrors OnClickId. In training it clears the weapon, armor or training item for
        // the current tab. In the dungeon it clears the buff item or the tab's weapon or armor.
        // Elsewhere it removes the item at the clicked shelf position.
        if ( GuiGlobals.Instance.GetMode() == Constants.MenuButton.Training )
        {
            switch (_currentCategory)
            {
                case Constants.SellablesCategory.Weapon:
                    {
                        PlayerGlobals.Instance.ResetSelfWeapon();
                        GuiGlobals.Instance.RefreshEquipment(Constants.SellablesCategory.Weapon, Constants.MenuButton.Training);
                        break;
                    }
                case Constants.SellablesCategory.Armor:
                    {
                        PlayerGlobals.Instance.ResetSelfArmor();
                        GuiGlobals.Instance.RefreshEquipment(Constants.SellablesCategory.Armor, Constants.MenuButton.Training);
                        break;
                    }
                default:
                // null and -1 clear the training item.
                GuiGlobals.Instance.SetTrainingItem(null, -1);
                break;
            }
        }
        else if( GuiGlobals.Instance.GetMode() == Constants.MenuButton.Dungeon )
        {
            if (_specialCat == Constants.SpecialCategory.Buff)
            {
                PlayerGlobals.Instance.ResetDungeonItem();
            }
            else
            {
                switch (_currentCategory)
                {
                    case Constants.SellablesCategory.Weapon:
                        PlayerGlobals.Instance.ResetSelfWeapon();
                        break;
                    case Constants.SellablesCategory.Armor:
                        PlayerGlobals.Instance.ResetSelfArmor();
                        break;
                }
            }
        }
        else
        {
                // Needs a shelf from SetSenderAndPosition, because _OnClose sets _currentShelf to
                // null.
                _currentShelf.RemoveItem (_currentClickPos);
        }
        Close();
        
    }
    private void _OnClickPolish()
	{
		// The shelf item is looked up again from the click position on each polish.
		_currentShelfItem = _currentShelf.GetShelfItemObject(_currentClickPos);
		_currentShelfItem.PolishItem();
		Close();
	}

//=============================================================================
// EVENT MEMBER CALLBACKS
//=============================================================================
    public void SetSenderAndPosition(ShelfObject sender, PointInt clickPosition)
    {
        _currentShelf = sender;
        _currentClickPos = clickPosition;

        // Remove and adjust can be clicked only when the clicked position holds an item, but both
        // are shown either way, which also lets item clicks place onto this shelf.
        if(_currentShelf.HasItem(_currentClickPos) == true)
        {
            _removeButton.isEnabled = true;
            _adjustButton.isEnabled = true;
        }
        else
        {
            _removeButton.isEnabled = false;
            _adjustButton.isEnabled = false;
        }
        EnableButtons(true);
    }


    public void OnHoverSelect(string id, bool show )
    {
        // Fills the info panel for the hovered id; the panel is rebuilt even when show is false
        // and is only hidden.
        EquipmentData data = DataGlobals.Instance.GetEquipmentById(id);
        string costReq =  string.Format("Base Cost: [B7FFC1]{0}[-]", data.GetCost() );
        _buttonFocus.Initialize(id, data.name, 1.0f, costReq, data.sprite, Constants.RewardCategory.Equipment, null);
        _buttonFocus.SetDescription(data.desc);
        _effectsLabel.text = string.Empty;
        HelperGlobals.Instance.UpdateEquipmentEffects(_effectsLabel, data);
        _buttonFocus.gameObject.SetActive(show);
        // Scrolls the info panel back to its start for the new content.
        _panelInfo.GetComponent<UIScrollView>().ResetPosition();
    }

    public override void _OnClose()
	{
        // Clears all setup from the last opening so the next caller starts fresh; the click
        // position becomes (-1, -1).
        _currentShelf = null;
        _currentShelfItem = null;
        _currentClickPos.x = -1;
        _currentClickPos.y = -1;
        _seedPosition = -1;
        _selectCallback = null;
        _currentItem = null;

        // Mission mode ends here: the back label is restored, the shop is unpaused and the mode is
        // set to None.
        if( GuiGlobals.Instance.GetMode() == Constants.MenuButton.Mission )
        {
            _backButton.transform.Find("Label").GetComponent<UILabel>().text = "DONE";
            GuiGlobals.Instance.UnpauseShop();
            GuiGlobals.Instance.SetMode(Constants.MenuButton.None);
        }
        else if( GuiGlobals.Instance.GetMode() == Constants.MenuButton.Dungeon )
        {
            // Closing in dungeon mode, or from seed mode, returns the menu to the All tab with no
            // special category.
            ChangeCategory(Constants.SellablesCategory.All);
            _specialCat = Constants.SpecialCategory.None;
        }

        if (_specialCat == Constants.SpecialCategory.Seed)
        {
            ChangeCategory(Constants.SellablesCategory.All);
            _specialCat = Constants.SpecialCategory.None;
        }
		
		base._OnClose();
	}
}
