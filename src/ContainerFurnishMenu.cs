/*
 * Shelf interaction menu. SetShelfAndItem receives the clicked shelf, its item and the click
 * position. A right-click hands off to the build right-click menu. A left-click either polishes an
 * empty shelf, opens the sellables menu for an empty slot, or fills this window with item and
 * table details and opens it. The remove, replace and adjust buttons act only while a shelf item
 * is stored. The upgrade button hands the shelf to the upgrade menu. _OnClose clears the stored
 * shelf and item, so those handlers do nothing after closing.
 */
using UnityEngine;

//------------------------------------------------------------------------------
// ContainerFurnishMenu
public class ContainerFurnishMenu : BaseWindow
{
    private ShelfObject _currentShelf;
    private ShelfItemObject _currentShelfItem;
    /// <summary>
    /// Position of the click on the shelf; Remove and the sellables menu use it to target the slot.
    /// </summary>
    private PointInt _currentClickPos;

    private tk2dSprite _spriteItem;
    private UILabel _labelItemName;
    private UIButton _replaceItemButton;
    private UIButton _removeItemButton;
    private UIButton _adjustItemButton;

    private tk2dSprite _spriteTable;
    private UILabel _labelTableName;
    private UILabel _labelTableDesc;

    private UIButton _upgradeTableButton;

    private ContainerPopupAdjust _popupAdjust;

    public ContainerFurnishMenu()
    {
    }

    public override void _OnAwake()
    {
        // construct quick references to all components
        UnityEngine.Transform cachedTransform = transform.Find("Item");
        _replaceItemButton = cachedTransform.GetComponent<UIButton>();
        EventDelegate.Add(_replaceItemButton.onClick, _OnClickReplace);
        _spriteItem = cachedTransform.Find("Sprite").GetComponent<tk2dSprite>();
        _labelItemName = cachedTransform.Find("Label").GetComponent<UILabel>();

        _removeItemButton = transform.Find("RemoveButton").GetComponent<UIButton>();
        EventDelegate.Add(_removeItemButton.onClick, _OnClickRemove);
        _adjustItemButton = transform.Find("AdjustButton").GetComponent<UIButton>();
        EventDelegate.Add(_adjustItemButton.onClick, _OnClickAdjust);

        _spriteTable = cachedTransform.parent.Find("TableSprite").GetComponent<tk2dSprite>();
        _labelTableName = cachedTransform.parent.Find("TableName").GetComponent<UILabel>();
        _labelTableDesc = cachedTransform.parent.Find("TableName/Desc").GetComponent<UILabel>();

        _upgradeTableButton = transform.Find("UpgradeButton").GetComponent<UIButton>();
        EventDelegate.Add(_upgradeTableButton.onClick, _OnClickUpgrade);

        _popupAdjust = transform.Find("PopupAdjust").GetComponent<ContainerPopupAdjust>();

        base._OnAwake(); // This is at the end because the open function will call C# OnOpen

    }

    public void SetShelfAndItem(ShelfObject shelfObj, ShelfItemObject shelfItem, PointInt clickPos)
    {
        _currentShelf = shelfObj;
        _currentShelfItem = shelfItem;
        _currentClickPos = clickPos;
        
        // In NGUI, touch id -2 is the right mouse button.
        if (UICamera.currentTouchID == -2) // It's a right-click
        {
            if (_currentShelfItem == null)
            {
                // With no item, the label and sprite show a placeholder before the right-click
                // menu is shown.
                _labelItemName.text = "EMPTY (No Item Placed)";
                _spriteItem.SetSprite("qmark00");
            }

            // Show a window with various actions for this particular shelf shelfItem 
            GuiGlobals.Instance.ShowBuildRightClick(_currentShelf, _currentShelfItem, clickPos);

            // This path never opens this window.
            return; // Bail here from all the update shenanigans
        }
        
        // It's a left-click
        if (_currentShelfItem == null) // this is an empty shelf
        {
            // Left-clicking a shelf with no item object only polishes it, when the rag is unlocked
            // and no contest is running; no menu opens.
            if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Polish_Rag) &&
                GuiGlobals.Instance.GetMode() != Constants.MenuButton.Contest)
            {
                _currentShelf.UpdateDurability(); // because you're polishing it
            }
        }
        else if (_currentShelfItem.GetItemId() == null) // this is an empty shelf
        {
            // An item object with no item id is treated as an empty slot and opens the sellables
            // menu instead of this window.
            GuiGlobals.Instance.ShowSellablesMenu(_currentShelf, _currentClickPos);
        }
        else // there's an item in the shelf, pop up shelfItem menu
        {
            EquipmentData itemData = DataGlobals.Instance.GetEquipmentById(_currentShelfItem.GetItemId());
            _labelItemName.text = string.Format("[FFCF34]{0}[-]\nCurrent Price: [99ffff]{1}[-]G", itemData.name, _currentShelfItem.GetCurrentPrice());
            _spriteItem.SetSprite(itemData.sprite);

            FixtureData fixtureData = DataGlobals.Instance.GetFixtureById(_currentShelf.GetNonUniqueId());
            _labelTableName.text = string.Format("[FFCF34]{0}[-]", fixtureData.name);
            _labelTableDesc.text = string.Format("Level {0}", _currentShelf.GetLevel());
            _spriteTable.SetSprite(fixtureData.sprite);
            // places the image of the table floating over the menu
            float halfWidth = _spriteTable.GetBounds().extents.x;
            _spriteTable.transform.localPosition = new Vector3(-halfWidth, -70.0f, 0.0f);
            Open();
        }
    }

    protected void _OnClickRemove()
    {
        if (_currentShelf != null && _currentShelfItem != null)
        {
            // Removes at the stored click position, so the click position must still match the
            // slot being shown.
            _currentShelf.RemoveItem(_currentClickPos);
            Close();
        }
    }

    protected void _OnClickReplace()
    {
        if (_currentShelf != null && _currentShelfItem != null)
        {
            // The sellables menu takes over at the same click position, and this window closes.
            GuiGlobals.Instance.ShowSellablesMenu(_currentShelf, _currentClickPos);
            Close();
        }
    }

    protected void _OnClickAdjust()
    {
        if (_currentShelfItem != null)
        {
            // The adjust popup opens on top of this window without closing it.
            _popupAdjust.Open(_currentShelfItem);
        }
    }

    protected void _OnClickUpgrade()
    {
        GuiGlobals.Instance.ShowUpgradeMenu(_currentShelf);
        // Closes after handing the shelf to the upgrade menu.
        Close(); 
    }

    public override void _OnClose()
    {
        // Clearing these makes the remove, replace and adjust handlers do nothing until
        // SetShelfAndItem runs again.
        _currentShelf = null;
        _currentShelfItem = null;
        base._OnClose();
    }
}
