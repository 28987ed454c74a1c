/*
 * Lets the player set a shelf item's price as a fraction of its base cost, then optionally copy
 * that fraction to the other display items. Open(item) stores the item and opens the window, and
 * _OnOpen fills the fixed labels from equipment data. Each step or reset goes through
 * ShelfItemObject and is followed by _UpdateVariableCosts, which refreshes the labels and button
 * states. Holding a button sets _adjustPressStatus, which FixedUpdate turns into one step per tick
 * until release. The OK button asks whether to apply the percent to all items before closing.
 */
using UnityEngine;

public class ContainerPopupAdjust : BaseWindow
{
    private enum AdjustStatus
    {
        None,
        Increase,
        Decrease
    }

	/// <summary>
	/// Which adjust button is held; set by the press callbacks, cleared on release and read on
	/// every FixedUpdate.
	/// </summary>
	private AdjustStatus _adjustPressStatus;
	/// <summary>
	/// Item being edited; it must be set before the window opens and is cleared in _OnClose, which
	/// is why the handlers check it for null.
	/// </summary>
	private ShelfItemObject _currentShelfItem;
	private tk2dSprite _itemAdjustSprite;
	private UILabel _itemAdjustName;
	private UILabel _labelPercent;
	private UILabel _labelOriginal;
	private UILabel _labelCurrent;
	private UILabel _labelCareful;

	private ButtonPressable _decreaseButton;
	private ButtonPressable _increaseButton;
	private UIButton _resetButton;
	private UIButton _adjustOkButton;

    public override void _OnAwake()
    {
        _itemAdjustSprite = transform.Find( "Item/Graphic").GetComponent<tk2dSprite>();
		_itemAdjustName = transform.Find("Item/Name").GetComponent<UILabel>();

		Transform labelsXform = transform.transform.Find("Labels");
		_labelPercent = labelsXform.Find("LabelPercent").GetComponent<UILabel>();
		_labelOriginal = labelsXform.Find("LabelOriginal").GetComponent<UILabel>();
		_labelCurrent = labelsXform.Find("LabelCurrent").GetComponent<UILabel>();
		_labelCareful = labelsXform.Find("Careful").GetComponent<UILabel>();

        Transform buttonsXform = transform.Find("Buttons");
		_decreaseButton = buttonsXform.Find("DecreaseButton").GetComponent<ButtonPressable>();
		// Press and release only record state; the repeated stepping while a button is held
		// happens in _UpdatePressStatus.
		_decreaseButton.SetPressCallbacks(_DecreaseIsPressed, _AdjustIsReleased );
		EventDelegate.Add( _decreaseButton.onClick, _OnDecreaseClick );

		_increaseButton = buttonsXform.Find( "IncreaseButton").GetComponent<ButtonPressable>();
		_increaseButton.SetPressCallbacks( _IncreaseIsPressed, _AdjustIsReleased );
		EventDelegate.Add(_increaseButton.onClick, _OnIncreaseClick);

		_resetButton = transform.Find( "ResetButton" ).GetComponent<UIButton>();
		EventDelegate.Add(_resetButton.onClick, _OnResetPercentClick);

		_adjustOkButton = transform.Find("OkButton").GetComponent<UIButton>();
		// OK goes through _OnBack, which asks about all items instead of closing at once.
		EventDelegate.Add(_adjustOkButton.onClick, _OnBack );
		base._OnAwake();
    }

	private void _OnDecreaseClick()
	{
		if ( _currentShelfItem == null )
			return;

		// Steps down by 0.005 only while above 0.02; for example, 0.021 becomes 0.016 and further
		// clicks then do nothing.
		if ( _currentShelfItem.GetPercent() > 0.02f )
		{
			_currentShelfItem.UpdatePercent(-0.005f);
			_UpdateVariableCosts();
		}
	}

	private void _OnIncreaseClick()
	{
		if ( _currentShelfItem == null )
			return;

		// Steps up by 0.005 only while below 1.99, which keeps the percent near the 2.0 limit that
		// _CheckButtons uses.
		if ( _currentShelfItem.GetPercent() < 1.99f )
		{								  
			_currentShelfItem.UpdatePercent( 0.005f );
			_UpdateVariableCosts();
		}
	}	

	protected void _OnResetPercentClick()
	{
		if (_currentShelfItem == null)
			return;

		_currentShelfItem.ResetPercent();
		_UpdateVariableCosts();
	}

	protected void _DecreaseIsPressed()
	{
		_adjustPressStatus = AdjustStatus.Decrease;
	}

	protected void _IncreaseIsPressed()
	{
		_adjustPressStatus = AdjustStatus.Increase;
	}

	protected void _AdjustIsReleased()
	{
		_adjustPressStatus = AdjustStatus.None;
	}

	public void Open( ShelfItemObject obj )
	{
		// The item has to be stored before Open, because _OnOpen reads it straight away.
		SetCurrentItem( obj );
		Open ();
	}
	public override void _OnOpen()
	{
		EquipmentData data = DataGlobals.Instance.GetEquipmentById( _currentShelfItem.GetItemId() );
		_itemAdjustSprite.spriteId = _itemAdjustSprite.GetSpriteIdByName( data.sprite );
		_itemAdjustSprite.gameObject.SetActive( true );
		_itemAdjustName.text = data.name;
		// The original cost does not depend on the percent, so it is written once here, while the
		// percent-dependent labels are refreshed on every change.
		_labelOriginal.text = string.Format("{0:n0}", data.GetCost() );

		_UpdateVariableCosts();
		base._OnOpen ();

		if( !PlayerGlobals.Instance.HasSeenFirstAdjustWarning() )
			GuiGlobals.Instance.ShowSimpleMessage("Here you can adjust the price of an item. Note that if an item is too expensive, some customers may not want to buy it. You will not be able to change the item's price while in selling mode.");
	}

	/// <summary>
	/// Runs at the fixed timestep, so a held button moves the percent one step per tick; at the
	/// default 0.02 s step that is 50 × 0.005 = 0.25 per second.
	/// </summary>
	void FixedUpdate()
	{
		_UpdatePressStatus();
	}
	private void _UpdatePressStatus()
	{
		if ( _adjustPressStatus == AdjustStatus.None )
			return;

		if ( _adjustPressStatus == AdjustStatus.Decrease )
		{		
			_OnDecreaseClick();
		}
		else if ( _adjustPressStatus == AdjustStatus.Increase )
		{              
			_OnIncreaseClick();			
		}
	}

	private void _UpdateVariableCosts()
	{
		// The percent is stored as a fraction and shown rounded to a whole number, so 1.2 displays
		// as 120%.
		_labelPercent.text = string.Format("{0}%", Mathf.RoundToInt(_currentShelfItem.GetPercent() * 100f)  );
		_labelCurrent.text = string.Format("{0:n0}", _currentShelfItem.GetCurrentPrice(false) ); 

		// The max sell rate is compared in whole-percent units, so a returned 150 shows the
		// warning from 1.5 upward.
		if ( _currentShelfItem.GetPercent() >= PlayerGlobals.Instance.GetMaxPercentSellRate(false) * 0.01f  )
		{
			_labelCareful.gameObject.SetActive( true );
		}
		else
		{
			_labelCareful.gameObject.SetActive( false);
		}

		_CheckButtons();
	}

	private void _CheckButtons()
	{
		if ( _currentShelfItem == null )
			return;

		// The disable thresholds (0.01 and 2.0) lie outside the click guards (0.02 and 1.99), so a
		// button can stay enabled while its click no longer changes the value.
		if ( _currentShelfItem.GetPercent() <= 0.01f )
		{
			_decreaseButton.isEnabled = false;
		} else
		{
			_decreaseButton.isEnabled = true;
		}

		if ( _currentShelfItem.GetPercent() >= 2.0f )
		{
			_increaseButton.isEnabled = false;
		}
		else
		{
			_increaseButton.isEnabled = true;
		}
	}

	public void SetCurrentItem( ShelfItemObject item)
	{
		_currentShelfItem = item;
	}

	public override void _OnClose()
	{
		_currentShelfItem = null;
		// Closing this popup also closes the parent furnish menu, so the parent must carry a
		// ContainerFurnishMenu.
		transform.parent.GetComponent<ContainerFurnishMenu>().Close();
		base._OnClose();
	}

	public override void _OnBack()
	{
        // Yes copies this item's percent to all items; No closes with only this item changed.
        GuiGlobals.Instance.ShowSimpleOptionMessage("Do this for all items in the shop?",  "Yes", "No", true, _UpdateVariableCostsAll, _UpdateVariableCostsOne );
	}
    private void _UpdateVariableCostsOne()
    {
        GuiGlobals.Instance.ShowSimpleOptionMessage(string.Empty, false, (VoidCallback)null, (VoidCallback)null);
		Close();
    }
    private void _UpdateVariableCostsAll()
	{
        GuiGlobals.Instance.ShowSimpleOptionMessage(string.Empty, false, (VoidCallback)null, (VoidCallback)null);

		// Slots whose sprite name contains "empty" are skipped and keep their percent.
		foreach( ShelfItemObject obj in PlayerGlobals.Instance.GetAllDisplayItems() )
		{
			if ( obj != null && !obj.GetSpriteName().Contains("empty"))
			{
				obj.SetPercent( _currentShelfItem.GetPercent() );
			}
		}		
		// Close comes after the loop because _OnClose sets _currentShelfItem to null.
		Close ();
	}
} // End Class
