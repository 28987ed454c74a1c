/*
 * Decoration picker. Category buttons choose a category, and the grid lists owned decorations of
 * that category. Hovering a button fills an info panel with the item and its effects, and clicking
 * one applies it and closes the window. Closing or going back unpauses the shop. The chosen
 * category is kept in _currCategory, which starts at Roof and persists between openings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//------------------------------------------------------------------------------
// ContainerDecorateMenu
public class ContainerDecorateMenu : BaseWindow
{
    /// <summary>
    /// Prefab instantiated once per decoration button; it must have a ButtonRecipe component and an
    /// "Accents" child.
    /// </summary>
    public GameObject DecorItem;
    public tk2dSpriteCollectionData Decoration_Collection_Data;

    private UIScrollView _scrollDecor;
    private UIGrid _gridDecor;

    private List<ButtonRecipe> _decorButtons;

    private UIScrollView _scrollDecorInfo;
    private ButtonObjectBuildItem _itemInfo;
    private UILabel _effectsLabel;
    /// <summary>
    /// Persists across openings, so the grid reopens on the last category viewed.
    /// </summary>
    private Constants.DecorationCategory _currCategory = Constants.DecorationCategory.Roof;

    public ContainerDecorateMenu()
    {
    }

    public override void _OnAwake()
    {
        _scrollDecor = transform.Find("Panel_DecorateScrollview").GetComponent<UIScrollView>();
        _gridDecor = _scrollDecor.transform.Find("Grid").GetComponent<UIGrid>();
        _decorButtons = new List<ButtonRecipe>();

        // Add lots of events
        UIButton catButton;
        EventDelegate del_onCategoryClicked;
        // Each child under "Table" becomes a category button. Its name is used as the black label
        // text and is converted to a DecorationCategory, so child names must be names
        // GetDecorationCategoryEnum accepts.
        foreach (Transform child in transform.Find("Table"))
        {
            catButton = child.GetComponent<UIButton>();
            catButton.transform.Find("Label").GetComponent<UILabel>().text = "[000000]" + catButton.transform.name + "[-]";
            // A separate delegate is built per button so that each one carries its own category as
            // the parameter to _OnCategoryClicked.
            del_onCategoryClicked = new EventDelegate(this, "_OnCategoryClicked");
            del_onCategoryClicked.parameters[0] = new EventDelegate.Parameter(Constants.GetDecorationCategoryEnum(child.name));
            EventDelegate.Add(catButton.onClick, del_onCategoryClicked);
        }

        _scrollDecorInfo = transform.Find("Panel_DecorateInfoScrollview").GetComponent<UIScrollView>();
        _itemInfo = _scrollDecorInfo.transform.Find("Item").GetComponent<ButtonObjectBuildItem>();
        _effectsLabel = _scrollDecorInfo.transform.Find("Effects").GetComponent<UILabel>();
    }

    // Category button events
    protected void _OnCategoryClicked(Constants.DecorationCategory category)
    {
        // The category is stored before rebuilding, because _UpdateGrid filters on _currCategory.
        _currCategory = category;
        _UpdateGrid();
    }

    // Update the decorations grid
    private void _UpdateGrid()
    {
        // The grid is rebuilt from scratch on every call, so buttons from the previous category
        // never remain.
        HelperGlobals.Instance.DestroyAllChildren(_gridDecor.transform); // destroy previous buttons

        // populate
        foreach (string decorId in PlayerGlobals.Instance.GetOwnedDecorations())
        {
            DecorationData decorData = DataGlobals.Instance.GetDecorationData(decorId);
            // Owned ids with no decoration data are logged as warnings and skipped instead of
            // breaking the rebuild.
            if (decorData == null)
            {
                HelperGlobals.Instance.SendMessage(string.Format("Data for decoration item id {0} is null", decorId), Constants.DebugType.Warning);
                continue;
            }
            if (decorData.Type != _currCategory)
            {
                continue;
            }

            // init decoration button
            GameObject newBtnObj = NGUITools.AddChild(_gridDecor.gameObject, DecorItem);
            ButtonRecipe newBtn = newBtnObj.GetComponent<ButtonRecipe>();
            newBtn.transform.Find("Accents").gameObject.SetActive(false); // remove background darkness
            newBtn.SetInfo(decorId, decorData.name, string.Empty, decorData.sprite, _OnDecorClickCallback, _OnHoverDecor);
        }
        // Positions are laid out after all buttons are added, then the scroll view is reset to the
        // start.
        _gridDecor.Reposition();

        _scrollDecor.ResetPosition();
    }

    // Decoration choice callback
    public void _OnDecorClickCallback(string id)
    {
        // update decoration
        GuiGlobals.Instance.UpdateDecoration(id);
        // The decoration is applied before closing; _OnClose then unpauses the shop.
        Close();
    }

    // Decoration hover overs
    public void _OnHoverDecor(string id)
    {
        DecorationData decorData = DataGlobals.Instance.GetDecorationData(id);
        // These five categories pass an extra false argument to Initialize; all other categories
        // use its default.
        if (decorData.Type == Constants.DecorationCategory.Prop
            || decorData.Type == Constants.DecorationCategory.Right_Decor
            || decorData.Type == Constants.DecorationCategory.Left_Decor
            || decorData.Type == Constants.DecorationCategory.Doors
            || decorData.Type == Constants.DecorationCategory.Front_Mat)
        {
            _itemInfo.Initialize(id, decorData.name, decorData.desc, string.Empty, 
                Decoration_Collection_Data, decorData.sprite, Constants.ProductCategory.Decor, false);
        }
        else
        {
            _itemInfo.Initialize(id, decorData.name, decorData.desc, string.Empty, 
                Decoration_Collection_Data, decorData.sprite, Constants.ProductCategory.Decor);
        }

        HelperGlobals.Instance.UpdateDecorationText(_effectsLabel, decorData);

        // The info panel, hidden by _OnOpen, appears on the first hover.
        _scrollDecorInfo.gameObject.SetActive(true);
    }

    public override void _OnOpen()
    {
        // The info panel stays hidden until a decoration is hovered.
        _scrollDecorInfo.gameObject.SetActive(false);  // don't show by default

        base._OnOpen();

        // The grid is rebuilt on each opening so newly owned decorations appear.
        _UpdateGrid();
    }

    public override void _OnClose()
    {
        GuiGlobals.Instance.UnpauseShop();

        base._OnClose();
    }

    public override void _OnBack()
    {
        GuiGlobals.Instance.UnpauseShop();

        base._OnBack();
    }
}
