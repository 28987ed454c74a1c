/*
 * Context menu for the bulk bin that opens at the mouse position and offers four actions: add
 * items, empty the bin after a confirmation, adjust the sell percent, and hide or show the bin.
 * Add and Hide close the menu after acting, Empty closes only once confirmed, and Adjust leaves it
 * open. Pressing the darkened backdrop also closes the menu.
 */
using UnityEngine;

public class ContainerBulkBinMenu : BaseWindow
{
    private UIButton        _buttonAdd;
    private UIButton        _buttonEmpty;
    private UIButton        _buttonAdjust;
    private UIButton        _buttonHide;
    private UILabel         _labelHide;    
    private GameObject      _darken;

    public ContainerBulkBinMenu()
    {
    }


    public override void _OnAwake()
    {
        _buttonAdd = transform.Find("Grid/Add").GetComponent<UIButton>();   
        EventDelegate.Add(_buttonAdd.onClick,_OnAddClick);

        _buttonEmpty = transform.Find("Grid/Empty").GetComponent<UIButton>();
        EventDelegate.Add(_buttonEmpty.onClick,_OnEmptyClick);

        _buttonAdjust = transform.Find("Grid/Adjust").GetComponent<UIButton>();   
        EventDelegate.Add(_buttonAdjust.onClick,_OnAdjustClick);

        _buttonHide = transform.Find("Grid/Hide").GetComponent<UIButton>();   
        EventDelegate.Add(_buttonHide.onClick,_OnHideClick);

        _labelHide = _buttonHide.transform.Find("Label").GetComponent<UILabel>();
        // The label always starts as "Hide Bin"; _OnHideClick sets it after each toggle.
        _labelHide.text = "Hide Bin";
    
        _darken         = transform.Find("Darken").gameObject;
        _darken.GetComponent<ColliderCallbackSimple>().SetPressCallback(Close);
        


        base._OnAwake();
    }

    public override void _OnOpen()
    {
        
        // Converts the mouse position through the UI camera into world space, so the menu appears
        // where the player clicked.
        transform.position = GuiGlobals.Instance.GetUICamera().ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y,0));
        base._OnOpen();
    }

    public override void _OnClose()
    {        
        base._OnClose();
    }

    private void _OnAddClick()
    {
        GuiGlobals.Instance.ShowBulkBinInventory(true);
        Close();
    }
    private void _OnEmptyClick()
    {
        GuiGlobals.Instance.ShowSimpleOptionMessage("Are you sure you want to empty the bin contents?",true,_OnReallyEmpty);
    }

    private void _OnReallyEmpty()
    {
        PlayerGlobals.Instance.ReturnAllBinItems();
        Close();
    }

    private void _OnAdjustClick()
    {
        GuiGlobals.Instance.ShowBulkBinAdjust(true);
    }
    private void _OnHideClick()
    {        
        // The label names the action the next press will take, so turning the bin off makes it
        // read "Show Bin".
        if(PlayerGlobals.Instance.IsBulkBinOn())
        {
            _labelHide.text = "Show Bin";
            PlayerGlobals.Instance.ToggleBulkBin(false);
        }
        else
        {
            _labelHide.text = "Hide Bin";
            PlayerGlobals.Instance.ToggleBulkBin(true);
        }
        Close();
    }
}
