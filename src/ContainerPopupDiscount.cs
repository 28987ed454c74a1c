/*
 * Works like the adjust popup but moves the percent by 0.01 per click or held tick, and its OK
 * button closes straight away, so only the current item's percent changes. Open(item) stores the
 * item before the window opens, and _OnOpen fills the item's sprite, name and original cost. Each
 * step, reset or held tick updates the shelf item, and then _UpdateVariableCosts refreshes the
 * percent, current price, warning label and button states.
 */
using UnityEngine;

public class ContainerPopupDiscount : BaseWindow
{
    private enum AdjustStatus
    {
        None,
        Increase,
        Decrease
    }

	/// <summary>
	/// Held-button state, set on press and cleared on release; FixedUpdate repeats the matching
	/// step while it is not None.
	/// </summary>
	private AdjustStatus _adjustPressStatus;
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
		_decreaseButton.SetPressCallbacks(_DecreaseIsPressed, _AdjustIsReleased );
		EventDelegate.Add( _decreaseButton.onClick, _OnDecreaseClick );

		_increaseButton = buttonsXform.Find( "IncreaseButton").GetComponent<ButtonPressable>();
		_increaseButton.SetPressCallbacks( _IncreaseIsPressed, _AdjustIsReleased );
		EventDelegate.Add(_increaseButton.onClick, _OnIncreaseClick);

		_resetButton = transform.Find( "ResetButton" ).GetComponent<UIButton>();
		EventDelegate.Add(_resetButton.onClick, _OnResetPercentClick);

		_adjustOkButton = transform.Find("OkButton").GetComponent<UIButton>();
		// OK closes directly, with no prompt to apply the percent to other items.
		EventDelegate.Add(_adjustOkButton.onClick, Close );
		base._OnAwake();
    }

	private void _OnDecreaseClick()
	{
		if ( _currentShelfItem == null )
			return;

		// For example, at 0.03 one click gives 0.02, after which this guard stops further
		// decreases.
		if ( _currentShelfItem.GetPercent() > 0.02f )
		{
			_currentShelfItem.UpdatePercent(-0.01f);
			_UpdateVariableCosts();
		}
	}

	private void _OnIncreaseClick()
	{
		if ( _currentShelfItem == null )
			return;

		// Steps of 0.01 while below 1.99; for example, 1.985 goes to 1.995 and then stops.
		if ( _currentShelfItem.GetPercent() < 1.99f )
		{								  
			_currentShelfItem.UpdatePercent( 0.01f );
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
		// Store the item first, because _OnOpen dereferences it without a null check.
		SetCurrentItem( obj );
		Open ();
	}
	public override void _OnOpen()
	{
		EquipmentData data = DataGlobals.Instance.GetEquipmentById( _currentShelfItem.GetItemId() );
		_itemAdjustSprite.spriteId = _itemAdjustSprite.GetSpriteIdByName( data.sprite );
		_itemAdjustSprite.gameObject.SetActive( true );
		_itemAdjustName.text = data.name;
		_labelOriginal.text = string.Format("{0:n0}", data.GetCost() );

		_UpdateVariableCosts();
		base._OnOpen ();

		if( !PlayerGlobals.Instance.HasSeenFirstAdjustWarning() )
			GuiGlobals.Instance.ShowSimpleMessage("Here you can adjust the price of an item. Note that if an item is too expensive, some customers may not want to buy it. You will not be able to change the item's price while in selling mode.");
	}

	/// <summary>
	/// Each fixed tick applies one 0.01 step while a button is held; at the default 0.02 s timestep
	/// that is 0.5 per second.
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
		// The fraction is shown as a rounded whole percent, so 0.85 displays as 85%.
		_labelPercent.text = string.Format("{0}%", Mathf.RoundToInt(_currentShelfItem.GetPercent() * 100f)  );
		_labelCurrent.text = string.Format("{0:n0}", _currentShelfItem.GetCurrentPrice(false) ); 

		// The max sell rate is in whole percent, hence the 0.01 scale before the comparison.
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

		// Buttons are disabled only at 0.01 or below and at 2.0 or above, while the click guards
		// stop at 0.02 and 1.99.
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
		// Also closes the parent furnish menu, so the parent must have a ContainerFurnishMenu
		// component.
		transform.parent.GetComponent<ContainerFurnishMenu>().Close();
		base._OnClose();
	}

} // End Class
