/*
 * Pick list of stored items whose secondary category matches the one given to Initialize; here it
 * is used to plant seeds. Initialize sets the category and the target position, and _OnOpen
 * rebuilds the list from player storage. Clicking an entry plants the seed at that position and
 * takes one from storage only if planting succeeds. _OnClose resets both values, so Initialize
 * must be called before each opening.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContainerSelectCraftMenu : BaseWindow
{
//=============================================================================
// FIELDS
//=============================================================================
    public GameObject CraftItem;
    
    /// <summary>
    /// -1 means no position has been set.
    /// </summary>
    private int _position = -1;

    private string _category;

    private Transform _panelSellables;
    private UITable _table;

    private List<ButtonObject> _craftButtons;

//=============================================================================
// CORE METHODS
//=============================================================================
    public override void _OnOpen()
    {
        _Repopulate();

        base._OnOpen();
    }

    public override void _OnAwake()
    {
        base._OnAwake();
    }

    public override void _OnStart()
    {
        base._OnStart();

        _panelSellables = base.transform.Find("Panel_SelectCraftScrollview");
        _table = _panelSellables.Find("Table").GetComponent<UITable>();

        // Closing at the end of start-up leaves the menu hidden until it is opened.
        Close();
    }

    void FixedUpdate()
    {
    }
    private void _Repopulate()
    {
        // Buttons from the last opening are destroyed first, so each opening reflects the current
        // stored quantities.
        HelperGlobals.Instance.DestroyAllChildren(_table.transform);
        foreach ( string id in PlayerGlobals.Instance.GetStoredItems() )
        {
            if ( PlayerGlobals.Instance.GetStoredItemQuantity(id) <= 0 )
            {
                continue;
            }

            EquipmentData data = DataGlobals.Instance.GetEquipmentById(id);

            if ( data.secondary_category != _category )
            {
                continue;
            }

            GameObject go = NGUITools.AddChild(_table.gameObject, CraftItem);
            ButtonObjectSellableItem item = go.GetComponent<ButtonObjectSellableItem>();
            // Every entry gets 1.0 as its duration and its cost as text; OnClickId ignores the
            // level and duration it is called back with.
            item.Initialize(id, data.name, 1.0f, data.GetCost().ToString(), data.sprite, Constants.RewardCategory.Equipment, new CustomCallbackStringIntFloat( OnClickId ) );
        }
        _table.repositionNow = true;
    }

	protected void SetPosition(int n)
	{
		_position = n;
	}

    public void Initialize(string category, int position)
    {
        _category = category;
        
        SetPosition(position);
    }

//=============================================================================
// EVENT MEMBERS
//=============================================================================
    void OnClickId(string id, int level, float dur)
    {
        // Only "seed" has an action; for any other category nothing happens before _OnClose clears
        // the category and position.
        switch(_category)
        {
            case "seed":
                _DoSeedAction(id);
                break;
        }
        _OnClose();

    }

    private void _DoSeedAction(string id)
    {
        if (GuiGlobals.Instance.PlantSeed(id, _position) == true)
		{
			PlayerGlobals.Instance.RemoveItemFromStorage(id, 1);
		}
    }

	public override void _OnClose()
	{
		_category = null;
		_position = -1;
		
		base._OnClose();
	}
}
