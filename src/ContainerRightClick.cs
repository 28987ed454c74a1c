/*
 * Context menu for a placed shelf, opened at the mouse position. Each button hands its action to
 * the global GUI and player singletons and then closes the menu. Callers pass the shelf, the
 * clicked shelf item and the grid position through the three setters before any button is used.
 * _OnClose clears the shelf and the item, so the setters must run again for each opening. Pressing
 * the darkened backdrop closes the menu without acting.
 */
using UnityEngine;

public class ContainerRightClick : BaseWindow
{
    private UIButton _buttonUpgrade;
    private UIButton _buttonMove;
    private UIButton _buttonStore;
    private UIButton _buttonSell;

    private GameObject _darken;

    private ShelfObject _shelf;
    private ShelfItemObject _shelfItem;
    private PointInt _clickPos;
    
    public override void _OnAwake()
    {
        _buttonUpgrade = transform.Find("Grid/Upgrade").GetComponent<UIButton>();
        EventDelegate.Add(_buttonUpgrade.onClick, new EventDelegate.Callback(_OnUpgradeClick));

        _buttonMove = transform.Find("Grid/Move").GetComponent<UIButton>();
        EventDelegate.Add(_buttonMove.onClick, new EventDelegate.Callback(_OnMoveClick));

        _buttonStore = transform.Find("Grid/Store").GetComponent<UIButton>();
        EventDelegate.Add(_buttonStore.onClick, new EventDelegate.Callback(_OnStoreClick));

        _buttonSell = transform.Find("Grid/Sell").GetComponent<UIButton>();
        EventDelegate.Add(_buttonSell.onClick, new EventDelegate.Callback(_OnSellClick));

        _darken = transform.Find("Darken").gameObject;
        _darken.GetComponent<ColliderCallbackSimple>().SetPressCallback(new VoidCallback( Close ));

		base._OnAwake();
    }    

    public void SetShelf(ShelfObject shelf)
    {
        _shelf = shelf;
    }

	public void SetShelfItem(ShelfItemObject itemObj)
    {
        _shelfItem = itemObj;
    }

    public void SetClickPos(PointInt pos)
    {
        _clickPos = pos;
    }

	public override void _OnOpen()
	{
        // Converts the mouse's screen position through the UI camera so the menu appears where the
        // click happened.
        transform.position = GuiGlobals.Instance.GetUICamera().ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
        
		base._OnOpen();
	}

	public override void _OnClose()
	{
        // _clickPos is not cleared and keeps the last position until SetClickPos replaces it.
        _shelf = null;
		_shelfItem = null;
		
		base._OnClose();
	}

    private void _OnUpgradeClick()
    {
		GuiGlobals.Instance.SetMode(Constants.MenuButton.Upgrade);
        GuiGlobals.Instance.ShowUpgradeMenu(_shelf);
		Close();
    }

    private void _OnMoveClick()
    {
        GuiGlobals.Instance.FocusShelf(_shelf);
        GuiGlobals.Instance.SetMode(Constants.MenuButton.Edit);
        GuiGlobals.Instance.RememberFixturePositions();
        GuiGlobals.Instance.ShowBuildOverlap(true);
        Close();
    }

    public void OnEmptyClick()
    {
		PlayerGlobals.Instance.Autoempty(_shelf);
        Close();
    }

    private void _OnStoreClick()
    {
		// With an item at the click point, only that item is removed; otherwise the whole shelf is
		// emptied into storage and then stored itself.
		if(_shelfItem != null && _shelfItem.HasItem() == true)
		{
			_shelf.RemoveItem(_clickPos);
		}
		else
		{
			// The shelf is focused before it is emptied and stored, because AddShelfToStorage is
			// given no shelf of its own.
			GuiGlobals.Instance.FocusShelf(_shelf);
			OnEmptyClick();
			GuiGlobals.Instance.AddShelfToStorage(true);
		}
		
        Close();
    }

    private void _OnSellClick()
    {
		GuiGlobals.Instance.FocusShelf(_shelf);
        // The price shown is half the fixture's cost rounded to an int, so a fixture costing 150
        // is offered for 75G; the bracketed hex tags are NGUI color markup.
        FixtureData data = DataGlobals.Instance.GetFixtureById(_shelf.GetNonUniqueId());
        GuiGlobals.Instance.ShowSimpleOptionMessage( "Sell [B8FFC1]" + data.name + 
									  "[-] for [ff0000]" + Mathf.RoundToInt(data.GetCost() * 0.5f) + "G[-]?", 
										true, 
                                        new VoidCallback( _OnReallySell ), 
                                        new VoidCallback( _CloseSell ) );
    }

    void _OnReallySell()
    {
		// This call, with empty text, false and no callbacks, is used here and in _CloseSell to
		// clear the confirmation.
		GuiGlobals.Instance.ShowSimpleOptionMessage(string.Empty, false, null, null );
        // Autoempty moves the shelf's contents to storage before the fixture is destroyed.
        OnEmptyClick();
		if(GuiGlobals.Instance.IsCurrentBuildingValid() == true)
		{
        	GuiGlobals.Instance.DestroyBuildingInProgress(true, 0.5f);
		}
		Close();
    }

    void _CloseSell()
    {
		GuiGlobals.Instance.ShowSimpleOptionMessage(string.Empty, false, null, null );
        // Declining removes the shelf border and closes without selling.
        _shelf.ShowBorder(false, true);
        Close();
    }

    public void OnStockWeaponClick()
    {
        PlayerGlobals.Instance.Autostock(Constants.SellablesCategory.Weapon, _shelf);
        Close();
    }
    public void OnStockArmorClick()
    {
        PlayerGlobals.Instance.Autostock(Constants.SellablesCategory.Armor, _shelf);
        Close();        
    }
    public void OnStockOtherClick()
    {
        PlayerGlobals.Instance.Autostock(Constants.SellablesCategory.Other, _shelf);
        Close();        
    }

}
