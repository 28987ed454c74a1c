/*
 * Shows two scrolling tables, the player's stored equipment and the bulk bin contents, and moves
 * quantities between them. _Repopulate rebuilds both tables from PlayerGlobals when the window
 * opens, when the ingredient toggle changes and after each move. Clicking a row stores its id in
 * _currentId, resets _currentQty to 1 and opens the shared quantity popup tagged "storage" or
 * "bin". The popup's buttons adjust _currentQty within the source's stock, and its back callback
 * performs the move. The arrow buttons move everything visible in storage to the bin, or all bin
 * items back to storage, in one step, and a second popup steps the bin sell percent by 5%.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContainerBulkBinInventory : BaseWindow
{
    /// <summary>
    /// Prefab cloned for each row; it must carry a ButtonObjectSellableItem component.
    /// </summary>
    public GameObject           SellableItem;
    private Transform           _panelSellables;
    private UITable             _table;
    private Transform           _panelSellablesBin;
    private UITable             _tableBin;
    private SimpleInputWindow   popupAdjust;
    private UIButton            _lessDC;
    private UIButton            _moreDC;
    private UIButton            _lessQty;
    private UIButton            _moreQty;
    private List<ButtonObject>  _itemsInBin;
    private List<ButtonObject>  _itemsInStorage;
    private UIButton            _toBinButton;
    private UIButton            _toStorageButton;
    private UIButton            _moreButton;
    private UIButton            _lessButton;
    private SimpleInputWindow   popupQty;
    private UIButton            _maxBtn;
    private UIToggle            _ingredientToggle;
    /// <summary>
    /// Id and quantity for the row whose quantity popup is open; both are set by the row click
    /// handlers before the popup opens.
    /// </summary>
    private string              _currentId;
    private int                 _currentQty=1;

    public ContainerBulkBinInventory()
    {
    }

    public override void _OnOpen()
    {
        
        _Repopulate();
        base._OnOpen();
    }
    
    public override void _OnAwake()
    {
        _panelSellables         = transform.Find("Panel_SelectItemScrollview");
        _table                  = _panelSellables.Find("Table").GetComponent<UITable>();
        _panelSellablesBin      = transform.Find("Panel_SelectItemScrollview_Bin");
        _tableBin               = _panelSellablesBin.Find("Table").GetComponent<UITable>();

        _itemsInBin             = new List<ButtonObject>();
        _itemsInStorage         = new List<ButtonObject>();

        _toBinButton            = transform.Find("ToBinArrow").GetComponent<UIButton>();
        EventDelegate.Add(_toBinButton.onClick,_OnToBinClick);

        _toStorageButton        = transform.Find("ToStorageArrow").GetComponent<UIButton>();
        EventDelegate.Add(_toStorageButton.onClick,_OnToStorageClick);

        popupAdjust = transform.Find("PopupAdjust").GetComponent<SimpleInputWindow>();        
        // The adjust popup's back callback only redisplays the percent; the step buttons below
        // change the value itself.
        popupAdjust.SetBackCallback(_OnEnterDiscount);

        _lessDC     = popupAdjust.transform.Find("Buttons/DecreaseButton").GetComponent<UIButton>();
        EventDelegate.Add(_lessDC.onClick,_OnDecreaseDC);
        _moreDC     = popupAdjust.transform.Find("Buttons/IncreaseButton").GetComponent<UIButton>();        
        EventDelegate.Add(_moreDC.onClick,_OnIncreaseDC);

        popupQty = transform.Find("PopupQty").GetComponent<SimpleInputWindow>();        
        // For the quantity popup, the back callback is what actually moves items, using the source
        // tag set when a row was clicked.
        popupQty.SetBackCallback(_OnEnterQuantity);
        
        _maxBtn     = popupQty.transform.Find("MaxButton").GetComponent<UIButton>();        
        EventDelegate.Add(_maxBtn.onClick,_OnClickMax);

        _lessQty    = popupQty.transform.Find("Buttons/DecreaseButton").GetComponent<UIButton>();
        EventDelegate.Add(_lessQty.onClick,_OnDecreaseQty);
        _moreQty    = popupQty.transform.Find("Buttons/IncreaseButton").GetComponent<UIButton>();        
        EventDelegate.Add(_moreQty.onClick,_OnIncreaseQty);

        _ingredientToggle = transform.Find("IngredientToggle").GetComponent<UIToggle>();
        EventDelegate.Add(_ingredientToggle.onChange,_OnIngredientToggleChange);
        base._OnAwake();
        
    }    
    public override void _OnStart()
    {
        base._OnStart();
    }

    private void _Repopulate()
    {
        // Both tables are emptied first so that repeated calls never duplicate rows.
        HelperGlobals.Instance.DestroyAllChildren(_table.transform);
        HelperGlobals.Instance.DestroyAllChildren(_tableBin.transform);
        
        foreach(string id in PlayerGlobals.Instance.GetStoredItems())
        {
            // Storage rows skip non-positive quantities and key items; with the ingredient toggle
            // off, 1x1 ingredients and seeds are skipped as well.
            if(PlayerGlobals.Instance.GetStoredItemQuantity(id) <=0) continue;
            EquipmentData item = DataGlobals.Instance.GetEquipmentById(id);
            if(item.secondary_category=="key_item") continue;
            if(!_ingredientToggle.value)
            {
                if(item.puzzle_category == Constants.PieceType.e0_1x1_ingredient) continue;
                if(item.secondary_category=="seed") continue;
            }
            var obj = NGUITools.AddChild(_table.gameObject,SellableItem);
            ButtonObjectSellableItem func = obj.GetComponent<ButtonObjectSellableItem>();
            float adjust = 1.0f;
            // The row object is named after the item id; the click handlers rely on this to find
            // the row with transform.Find(id).
            obj.name = id;
            func.Initialize(id,item.name,adjust,item.GetCost().ToString(),item.sprite,Constants.RewardCategory.Equipment,_OnClickStorageId);
            
        }
        // Bin rows use the same quantity and ingredient/seed filters but no key item filter, and
        // call SetBinQty after Initialize.
        foreach(KeyValuePair<string,int> item in PlayerGlobals.Instance.GetBulkBinItems())
        {
            if(item.Value <= 0)
            {
                continue;
            }
            EquipmentData eq = DataGlobals.Instance.GetEquipmentById(item.Key);
            if(!_ingredientToggle.value)
            {
                if(eq.puzzle_category == Constants.PieceType.e0_1x1_ingredient) continue;
                if(eq.secondary_category=="seed") continue;
            }
            var obj = NGUITools.AddChild(_tableBin.gameObject,SellableItem);
            ButtonObjectSellableItem func = obj.GetComponent<ButtonObjectSellableItem>();
            float adjust = 1.0f;
            obj.name = item.Key;
            func.Initialize(item.Key,eq.name,adjust,eq.GetCost().ToString(),eq.sprite,Constants.RewardCategory.Equipment,_OnClickBinId);
            func.SetBinQty();
            
        }
        // repositionNow asks each UITable to lay out its newly added rows.
        _table.repositionNow = true;
        _tableBin.repositionNow = true;
    }

    public void ShowAdjust(bool b)
    {
        if(b)
        {
            popupAdjust.Open();
            // The stored percent is a fraction: 0.75 is shown as "75%".
            popupAdjust.SetInputValue(string.Format("{0}%",Mathf.RoundToInt(PlayerGlobals.Instance.GetBinSellPercent() *100.0f)));
        }
        else
        {
            popupAdjust.Close();
        }
    }
    protected void _OnIngredientToggleChange()
    {
        if(_ingredientToggle.value)
        {
            // The toggle state is saved in PlayerPrefs under IngredientToggleBin as 1 or 0.
            PlayerPrefs.SetInt("IngredientToggleBin",1);
        }
        else
        {
            PlayerPrefs.SetInt("IngredientToggleBin",0);
        }
        _Repopulate();
    }

    private void _OnDecreaseDC()
    {
        // Each press changes the bin sell percent by 0.05, five points on the display, and the
        // label is then refreshed from the stored value.
        PlayerGlobals.Instance.SetBinSellPercentBy(-0.05f);
        popupAdjust.SetInputValue(string.Format("{0}%",Mathf.RoundToInt(PlayerGlobals.Instance.GetBinSellPercent() *100.0f)));
    }
    private void _OnIncreaseDC()
    {
        PlayerGlobals.Instance.SetBinSellPercentBy(0.05f);
        popupAdjust.SetInputValue(string.Format("{0}%",Mathf.RoundToInt(PlayerGlobals.Instance.GetBinSellPercent() *100.0f)));
    }

    private void _OnDecreaseQty()
    {
        // _currentQty never drops below 1: at 1, the test _currentQty-1>0 fails, so it stays 1.
        // Storage stock is read with GetStoredItemAmount and bin stock with
        // GetBulkBinItemQuantity.
        if(popupQty.GetSource() == "storage")
        {
            if(PlayerGlobals.Instance.GetStoredItemAmount(_currentId) >=1 && _currentQty-1>0)
            {
                _currentQty--;
            }
        }
        
        else if(popupQty.GetSource() == "bin")
        {
            if(PlayerGlobals.Instance.GetBulkBinItemQuantity(_currentId) >= 1 && _currentQty-1>0)
            {
                _currentQty--;
            }
        }
        // The field is rewritten on every press, even when the count did not change.
        popupQty.SetInputValue(string.Format("{0}",_currentQty));
    }
    private void _OnIncreaseQty()
    {
        if(popupQty.GetSource()=="storage")
        {
            // Increase stops at the source's stock: with 3 in storage and _currentQty at 3, the
            // test 3>=4 fails and the value stays 3.
            if(PlayerGlobals.Instance.GetStoredItemAmount(_currentId)>=_currentQty+1)
            {
                _currentQty++;
            }
        }
        else if(popupQty.GetSource()=="bin")
        {
            if(PlayerGlobals.Instance.GetBulkBinItemQuantity(_currentId)>=_currentQty+1)
            {
                _currentQty++;
            }
        }
        popupQty.SetInputValue(string.Format("{0}",_currentQty));
    }
    
    private void _OnEnterDiscount(string itemSource, int itemQty) {
        popupAdjust.SetInputValue(string.Format("{0}%",Mathf.RoundToInt(PlayerGlobals.Instance.GetBinSellPercent() *100.0f)));
        Debug.Log(itemQty);
    }
    /// <summary>
    /// itemSource is the tag set by the row click. A storage move adds itemQty to the bin; a bin
    /// move adds to storage only when RemoveBinItems returns true.
    /// </summary>
    private void _OnEnterQuantity(string itemSource, int itemQty) {
        if(itemSource == "storage")
        {
            PlayerGlobals.Instance.AddBinItems(_currentId,itemQty);
        }
        else if(itemSource == "bin")
        {
            if(PlayerGlobals.Instance.RemoveBinItems(_currentId,itemQty))
            {
                PlayerGlobals.Instance.AddItemToStorage(_currentId,itemQty);
            }
        }
        _Repopulate();
    }
    
    
    private void _OnClickStorageId(string id, int n, float f) {
        _currentId = id;
        _currentQty = 1;
        // The popup opens only when a row with this id exists in the storage table; rows are named
        // by id in _Repopulate.
        Transform t = _table.transform.Find(_currentId);
        if(t != null)
        {
            popupQty.SetSource("storage");            
            popupQty.Open();
        }
    }

    private void _OnClickBinId(string id, int n, float f) {
        _currentId = id;
        _currentQty = 1;
        // Same check as for storage rows, but against the bin table.
        Transform t = _tableBin.transform.Find(_currentId);
        if(t != null)
        {
            popupQty.SetSource("bin");
            popupQty.Open();
        }
    }

    private void _OnToBinClick()
    {
        // Iterating over a copy keeps the loop valid if the calls below change the stored items
        // list.
        List<string> storedItems = HelperGlobals.Instance.CopyList(PlayerGlobals.Instance.GetStoredItems());
        foreach(string id in storedItems)
        {
            // Key items never move to the bin, matching _Repopulate.
            if(DataGlobals.Instance.GetEquipmentById(id).secondary_category=="key_item") continue;
            if(!_ingredientToggle.value)
            {
                // This uses the same ingredient and seed filter as _Repopulate, so only rows that
                // are visible get moved.
                if(DataGlobals.Instance.GetEquipmentById(id).puzzle_category == Constants.PieceType.e0_1x1_ingredient) continue;
                if(DataGlobals.Instance.GetEquipmentById(id).secondary_category=="seed") continue;
            }
            // Each remaining id is sent to the bin with its full stored quantity.
            PlayerGlobals.Instance.AddBinItems(id,PlayerGlobals.Instance.GetStoredItemQuantity(id));
        }
        _Repopulate();
    }

    private void _OnToStorageClick()
    {
        // Iterates over a copy for the same reason as _OnToBinClick; each item returns to storage
        // only when its quantity is positive and RemoveBinItems succeeds.
        List<string> binitems = HelperGlobals.Instance.CopyList(PlayerGlobals.Instance.GetBinItems());
        foreach(string id in binitems)
        {
            int qty = PlayerGlobals.Instance.GetBulkBinItemQuantity(id);
            if(qty > 0 && PlayerGlobals.Instance.RemoveBinItems(id,qty))
            {
                PlayerGlobals.Instance.AddItemToStorage(id,qty);
            }
        }
        _Repopulate();
    }
    
    private void _OnClickMax()
    {
        // Max reads the stored quantity first, then overrides it with the bin quantity when the
        // popup's source is "bin".
        _currentQty = PlayerGlobals.Instance.GetStoredItemQuantity(_currentId);
        if(popupQty.GetSource()=="bin") _currentQty = PlayerGlobals.Instance.GetBulkBinItemQuantity(_currentId);
        
        popupQty.SetInputValue(_currentQty.ToString());
    }
    
    void OnEnable()
    {
        
    }
    void OnDisbale()
    {
        _currentId=null;
    }
    public override void _OnClose()
    {        
        base._OnClose();
    }

}
