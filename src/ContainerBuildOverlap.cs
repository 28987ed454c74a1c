/*
 * Drives the confirm, cancel and sell-or-store bar shown while a fixture is being placed, edited
 * or upgraded. Opening the window pauses the shop and disables player items. It also chooses which
 * buttons are visible, and whether the last button reads STORE or CANCEL, from the current
 * GuiGlobals mode. Each button handler checks that mode and the current building before acting.
 * Most paths end in Close, whose _OnClose either unpauses the shop (Upgrade) or ends the build
 * phase (any mode but Build), then switches any mode other than None back to Build.
 */
using UnityEngine;

public class ContainerBuildOverlap : BaseWindow {
    protected UIButton _acceptButton;
    protected UIButton _cancelButton;
    protected UIButton _destroyButton;
    /// <summary>
    /// Label of the cancel button; _OnOpen relabels it STORE in Edit mode, where the same button
    /// stores the shelf instead of cancelling.
    /// </summary>
    protected UILabel  _lastbuttonLabel;

    public ContainerBuildOverlap() {
    }

    public override void _OnStart(){
        base._OnStart();

        _acceptButton = transform.Find ("AcceptButton").GetComponent<UIButton>();
        EventDelegate.Add(_acceptButton.onClick, _OnAccept);

        _cancelButton = transform.Find ("CancelButton").GetComponent<UIButton>();
        EventDelegate.Add(_cancelButton.onClick, _OnCancel);

        _destroyButton = transform.Find ("DestroyButton").GetComponent<UIButton>();
        EventDelegate.Add(_destroyButton.onClick, _OnDestroy);

        _lastbuttonLabel = _cancelButton.transform.Find("Label").GetComponent<UILabel>();
        // Closing at start leaves the bar hidden until a caller opens it.
        Close();
    }
  
    protected void _OnAccept() {
        // Placement goes ahead only when EvaluateBuildingInProgress returns true; otherwise the
        // window stays open and the player is told to try another spot.
        if(GuiGlobals.Instance.EvaluateBuildingInProgress())
        {            
            // While the Place_Item quest is still locked, the display item arrows are turned on.
            if(!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Place_Item))
            {
                GuiGlobals.Instance.ShowAllDisplayItemArrows(true);
            }
            Close();

            // The Built_First_Shelf message is sent only on a call where Unlock returns true.
            if(PlayerGlobals.Instance.Unlock(Constants.UnlockId.Built_First_Shelf))
            {
                HelperGlobals.Instance.SendMessage(Constants.UnlockId.Built_First_Shelf.ToString(),Constants.DebugType.Message);
            }
            
        }
        else
        {
            GuiGlobals.Instance.ShowSimpleMessage("Unable to place item. Try a different location.");
        }
    }
    protected void _OnDestroy() {
        // Selling needs both a valid current building and a focus building; if either check fails,
        // nothing happens and the window stays open.
        if(!GuiGlobals.Instance.IsCurrentBuildingValid())
        {
            return;
        }
        if(GuiGlobals.Instance.HasFocusBuilding())
        {            
            FixtureData currentFixtureData = DataGlobals.Instance.GetFixtureById(GuiGlobals.Instance.GetCurrentBuildItemId());
            // The refund shown is half the fixture cost rounded by Mathf.RoundToInt, which sends
            // .5 to the even neighbour: a cost of 125 gives 62.5, shown as 62G. The bracket codes
            // are NGUI colour markup.
            GuiGlobals.Instance.ShowSimpleOptionMessage(string.Format("Sell [B8FFC1]{0}[-] for [ff0000]{1}G[-]?",currentFixtureData.name,Mathf.RoundToInt(currentFixtureData.GetCost() * 0.5f)),true,_OnReallySell,_CloseSell);
        }
     }

    private void _OnReallySell()
    {
        // Validity is checked again at confirm time, and the window closes whether or not the sale
        // happened.
        GuiGlobals.Instance.ShowSimpleOptionMessage(string.Empty,false);
        if(GuiGlobals.Instance.IsCurrentBuildingValid())
        {
            // The 0.5f factor matches the half-cost figure shown in the sell prompt.
            GuiGlobals.Instance.DestroyBuildingInProgress(true,0.5f);
        }
        Close();
    }

    private void _CloseSell()
    {
        GuiGlobals.Instance.ShowSimpleOptionMessage(string.Empty,false);
        Close();
    }

    protected void _OnCancel() {
        // In Upgrade mode Cancel only closes, skipping the building checks below.
        if(GuiGlobals.Instance.GetMode() == Constants.MenuButton.Upgrade)
        {
            Close();
            return;
        }
        if(!GuiGlobals.Instance.IsCurrentBuildingValid())
        {
            return;
        }
        if(GuiGlobals.Instance.GetMode() == Constants.MenuButton.Build)
        {            
            // A fixture not taken from storage is destroyed with false passed; one taken from
            // storage is returned through CancelCreateFromStorage.
            if(!GuiGlobals.Instance.CurrentFixtureIsFromStorage())
            {
                GuiGlobals.Instance.DestroyBuildingInProgress(false);        
            }
            else
            {
                GuiGlobals.Instance.CancelCreateFromStorage();
            }
            Close();     
        }
        else if(GuiGlobals.Instance.GetMode() == Constants.MenuButton.Edit)
        {
            // In Edit mode this button reads STORE. The window closes only if AddShelfToStorage
            // returns true, so a failed store leaves it open.
            if(GuiGlobals.Instance.AddShelfToStorage(true))
            {
                Close();   
            }
        }
        else
        {
            Close();
        }
    }
    public override void _OnOpen()
    {
        // This pause is undone in _OnClose only for Upgrade mode; other modes end the build phase
        // there instead.
        GuiGlobals.Instance.PauseShop();

        if(GuiGlobals.Instance.GetMode() == Constants.MenuButton.Edit)
        {
            
            // Edit and Upgrade both clear the current build item id; any other mode keeps it and
            // hides only the destroy button.
            GuiGlobals.Instance.ResetCurrentBuildItemId();
            _acceptButton.gameObject.SetActive(true);
            _destroyButton.gameObject.SetActive(true);
            _lastbuttonLabel.text = "STORE";
        }
        else if(GuiGlobals.Instance.GetMode() == Constants.MenuButton.Upgrade)
        {
            GuiGlobals.Instance.ResetCurrentBuildItemId();
            _acceptButton.gameObject.SetActive(false);
            _destroyButton.gameObject.SetActive(false);
            _lastbuttonLabel.text = "CANCEL";
        }
        else        
        {
            _acceptButton.gameObject.SetActive(true);
            _destroyButton.gameObject.SetActive(false);
            _lastbuttonLabel.text = "CANCEL";
        }
        // Player items stay disabled while the bar is open.
        PlayerGlobals.Instance.EnableItems(false);
        base._OnOpen();
    }
    
    public override void _OnClose()
    {
        if(GuiGlobals.Instance.GetMode() == Constants.MenuButton.Upgrade)
        {
            GuiGlobals.Instance.UnpauseShop();
        }
        else if(GuiGlobals.Instance.GetMode() != Constants.MenuButton.Build)
        {            
            GuiGlobals.Instance.EndBuildPhase();
        }
        if(GuiGlobals.Instance.GetMode() != Constants.MenuButton.None)
        {
            GuiGlobals.Instance.SetMode(Constants.MenuButton.Build);
        }
        base._OnClose();
    }
    
    
}
