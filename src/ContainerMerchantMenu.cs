/*
 * Runs the merchant shop window. On open it pauses the shop and lists each product whose unlock
 * quest is done and that the player does not already own. A product click fills a detail panel
 * whose layout depends on the product's category. Each product button calls back with its product
 * dictionary key, which is kept in _id and read later by the buy handler. Buying charges the
 * adjusted merchant price, grants the product by category and logs an analytics event. For
 * categories that become owned, it rebuilds the list through _OnOpen so the bought item
 * disappears, and closing the window unpauses the shop.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Analytics;

public class ContainerMerchantMenu : BaseWindow
{
    /// <summary>
    /// Prefab instantiated once per listed product into the shop grid; it must carry a ButtonRecipe
    /// component.
    /// </summary>
    public GameObject ProductButton;
    /// <summary>
    /// Prefab instantiated once per bag map cell in _ShowBagPreview; it must carry a UISprite and a
    /// HoverScript.
    /// </summary>
    public GameObject BagPreviewGrid;
    /// <summary>
    /// Used for outfit images in the detail panel, while Decoration_Collection_Data serves decor
    /// and Merchandise_Collection_Data serves equipment, buffs and recipe results.
    /// </summary>
    public tk2dSpriteCollectionData Character_Collection_Data;
    public tk2dSpriteCollectionData Decoration_Collection_Data;
    public tk2dSpriteCollectionData Merchandise_Collection_Data;

    //ui related stuff
    private string _id;
    private UIScrollView _scrollShop;
    private UIGrid _gridShop;
    private List<ButtonRecipe> _productButtons;
    private UIScrollView _scrollInfo;
    private ButtonObjectBuildItem _itemTransform;
    private UILabel _effectsLabel;

    private UIButton _buyButton;

    private GameObject _goBag;
    private UILabel _goBagName;

    private GameObject _goRecipe;
    private UILabel _baseLabel;
    private UILabel _primaryLabel;
    private UILabel _secondaryLabel;
    private tk2dSprite _baseSprite;
    private tk2dSprite _primarySprite;
    private tk2dSprite _secondarySprite;


    /// <summary>
    /// Finds every widget by a fixed child path under this window, so renaming any of these objects
    /// in the hierarchy breaks the lookups. The buy click is wired once here and acts on whichever
    /// product _id holds at click time.
    /// </summary>
    public override void _OnAwake()
    {
       _scrollShop = transform.Find("Panel_MerchantScrollview").GetComponent<UIScrollView>();
       _gridShop = _scrollShop.transform.Find("Grid").GetComponent<UIGrid>();
        _productButtons = new List<ButtonRecipe>();

        _scrollInfo = transform.Find("Panel_MerchantInfoScrollview").GetComponent<UIScrollView>();
        _itemTransform = _scrollInfo.transform.Find("Item").GetComponent<ButtonObjectBuildItem>();
        _goBagName = _scrollInfo.transform.Find("BagName").GetComponent<UILabel>();
        _goBag = _goBagName.transform.Find("Bag").gameObject;

        _goRecipe = _scrollInfo.transform.Find("Recipe").gameObject;
        _baseLabel = _goRecipe.transform.Find("Base/Label").GetComponent<UILabel>();
        _primaryLabel = _goRecipe.transform.Find("Primary/Label").GetComponent<UILabel>();
        _secondaryLabel = _goRecipe.transform.Find("Secondary/Label").GetComponent<UILabel>();
        _baseSprite = _goRecipe.transform.Find("Base/Graphic").GetComponent<tk2dSprite>();
        _primarySprite = _goRecipe.transform.Find("Primary/Graphic").GetComponent<tk2dSprite>();
        _secondarySprite = _goRecipe.transform.Find("Secondary/Graphic").GetComponent<tk2dSprite>();

        _effectsLabel = _scrollInfo.transform.Find("Effects").GetComponent<UILabel>();
        _buyButton = transform.Find("BuyButton").GetComponent<UIButton>();
        EventDelegate.Add(_buyButton.onClick, _OnBuyClick);
    }

    public override void _OnBack()
    {
        base._OnBack();
    }

    /// <summary>
    /// Undoes the PauseShop call made in _OnOpen.
    /// </summary>
    public override void _OnClose()
    {
        GuiGlobals.Instance.UnpauseShop();
        base._OnClose();
    }

    /// <summary>
    /// Rebuilds the product list from scratch. It is also called after a purchase, so it first
    /// resets the detail panel and clears both the grid and the bag preview before adding buttons
    /// again.
    /// </summary>
    public override void _OnOpen()
    {
        GuiGlobals.Instance.PauseShop();

        //update ui
        _ResetItem();
        HelperGlobals.Instance.DestroyAllChildren (_gridShop.transform);
        HelperGlobals.Instance.DestroyAllChildren(_goBag.transform);
        _goBagName.gameObject.SetActive (false);

        _goRecipe.SetActive(false);
        // Recipes, decorations, pets and outfits are checked for ownership by pData.name, but bags
        // by the dictionary key, so the key must match the id that lookup expects.
        foreach (KeyValuePair<string, ProductData> data in DataGlobals.Instance.GetProducts())
        {
            ProductData pData = data.Value;

            //skip if we haven't reached the requirement
            if (!PlayerGlobals.Instance.IsQuestUnlocked(pData.unlock))
            {
                continue;
            }

            //skip if we already have it
            else if (PlayerGlobals.Instance.DoesRecipeExist(pData.name))
            {
                continue;
            }
            else if (PlayerGlobals.Instance.DoesDecorationExist(pData.name))
            {
                continue;
            }
            else if (PlayerGlobals.Instance.DoesPetExist(pData.name))
            {
                continue;
            }
            else if (PlayerGlobals.Instance.DoesBagExist(data.Key))
            {
                continue;
            }
            else if (PlayerGlobals.Instance.DoesOutfitExist(pData.name))
            {
                continue;
            }
            else
            {
                // One button per remaining product; the id it passes back is the dictionary key,
                // which _OnProductClick and _OnBuyClick look up.
                GameObject o = NGUITools.AddChild(_gridShop.gameObject, ProductButton);
                ButtonRecipe b = o.GetComponent<ButtonRecipe>();
                int cost = pData.GetCost();
                // The base price is shown in white with group separators, e.g. 12345 shows as
                // 12,345 in an en-US culture. When the player's merchant price adjustment changes
                // the price, the adjusted value replaces it in cyan with a leading asterisk.
                string costString = string.Format("[ffffff]{0:n0}[-]", cost);
                if (PlayerGlobals.Instance.GetUpdatedMerchStoreCost(pData.GetCost()) != pData.GetCost())
                {
                    costString = string.Format("[99ffff]*{0:n0}[-]", PlayerGlobals.Instance.GetUpdatedMerchStoreCost(pData.GetCost()));
                }

                // Bags are named by their key and other products by pData.name, matching how
                // _GetProductName looks each category up.
                if (pData.Type == Constants.ProductCategory.Bag)
                {
                    b.SetInfo(data.Key, _GetProductName(data.Key, pData.Type), costString, pData.sprite, _OnProductClick);
                }
                else
                {
                    b.SetInfo(data.Key, _GetProductName(pData.name, pData.Type), costString, pData.sprite, _OnProductClick);
                }

            }
        }
        // Asks the UIGrid to lay out the newly added buttons.
        _gridShop.repositionNow = true;
        //done
        base._OnOpen();
    }

    /// <summary>
    /// Clears the selection and hides the detail item, effects label and buy button, so nothing can
    /// be bought until a product is clicked again.
    /// </summary>
    private void _ResetItem()
    {
        _id = null;
        _effectsLabel.gameObject.SetActive(false);
        _itemTransform.gameObject.SetActive(false);
        _buyButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Maps an id to a display name through the lookup for its category. Buff and Equipment share
    /// the equipment table, Decor and Outfit share the decoration table, pets get an "Adopt "
    /// prefix and bags read the product table. A missing entry, or any category not listed, logs a
    /// warning and returns null.
    /// </summary>
    private string _GetProductName(string id, Constants.ProductCategory type)
    {
        switch (type)
        {
            case Constants.ProductCategory.Pet:
                if (DataGlobals.Instance.GetPetDataById(id) != null)
                {
                    return "Adopt " + DataGlobals.Instance.GetPetDataById(id).name;
                }
                break;
            case Constants.ProductCategory.Skill:
                if (DataGlobals.Instance.GetSkillData(id) != null)
                {
                    return DataGlobals.Instance.GetSkillData(id).name;
                }
                break;
            case Constants.ProductCategory.Recipe:
                if (DataGlobals.Instance.GetRecipeData(id) != null)
                {
                    return DataGlobals.Instance.GetRecipeData(id).name;
                }
                break;
            case Constants.ProductCategory.Buff:
            case Constants.ProductCategory.Equipment:
                if (DataGlobals.Instance.GetEquipmentById(id) != null)
                {
                    return DataGlobals.Instance.GetEquipmentById(id).name;
                }
                break;
            case Constants.ProductCategory.Decor:
            case Constants.ProductCategory.Outfit:
                if (DataGlobals.Instance.GetDecorationData(id) != null)
                {
                    return DataGlobals.Instance.GetDecorationData(id).name;
                }
                break;
            case Constants.ProductCategory.Bag:
                if (DataGlobals.Instance.GetProductData(id) != null)
                {
                    return DataGlobals.Instance.GetProductData(id).name;
                }
                break;
            default:
                break;
        }
        HelperGlobals.Instance.SendMessage(string.Format("Category {0} Item Id {1} does not exist.", type, id), Constants.DebugType.Warning);
        return null;
    }

    /// <summary>
    /// Fills the detail panel for the product with key id and stores that key in _id, so the panel
    /// and the following purchase refer to the same product.
    /// </summary>
    protected void _OnProductClick(string id)
    {
        _id = id;
        ProductData data = DataGlobals.Instance.GetProductData(_id);

        _effectsLabel.text = string.Empty;
        // Bag preview tiles from an earlier selection are removed even when the new product is not
        // a bag.
        HelperGlobals.Instance.DestroyAllChildren(_goBag.transform);

        string name;
        int cost = data.GetCost();
        // Same price rule as the list buttons, with a "Cost:" prefix and a G suffix.
        string costString = string.Format("Cost: [B8FFC1]{0:n0}[-][ffffff]G[-]", cost);
        if (PlayerGlobals.Instance.GetUpdatedMerchStoreCost(data.GetCost()) != data.GetCost())
        {
            costString = string.Format("Cost: [99ffff]*{0:n0}[-][ffffff]G[-]", PlayerGlobals.Instance.GetUpdatedMerchStoreCost(data.GetCost()));
        }

        

        if (data.Type == Constants.ProductCategory.Bag)
        {
            name = _GetProductName(_id, data.Type);
        }
        else
        {
            name = _GetProductName(data.name, data.Type);
        }

        //append stuff to the end and update accordingly
        switch (data.Type)
        {
            case Constants.ProductCategory.Buff:
            case Constants.ProductCategory.Equipment:
                // Equipment and buffs are looked up by product name and always shown with the
                // equipment category.
                EquipmentData eData = DataGlobals.Instance.GetEquipmentById(data.name);
                _itemTransform.Initialize(_id, name, data.desc, costString, Merchandise_Collection_Data, eData.sprite, Constants.ProductCategory.Equipment, false, false);
                HelperGlobals.Instance.UpdateEquipmentEffects(_effectsLabel, eData);
                break;
            case Constants.ProductCategory.Outfit:
                DecorationData oData = DataGlobals.Instance.GetDecorationData(data.name);
                // Outfits take their image from the character collection but are passed to
                // Initialize as the Decor category.
                _itemTransform.Initialize(_id, name, data.desc, costString, Character_Collection_Data, oData.sprite, Constants.ProductCategory.Decor, false, false);
                HelperGlobals.Instance.UpdateDecorationText(_effectsLabel, oData);
                break;
            case Constants.ProductCategory.Decor:
                DecorationData dData = DataGlobals.Instance.GetDecorationData(data.name);
                // Prop, side decor, door and front mat decorations pass false as the first boolean
                // to Initialize; every other decoration type passes true.
                if (dData.Type == Constants.DecorationCategory.Prop ||
                    dData.Type == Constants.DecorationCategory.Right_Decor ||
                    dData.Type == Constants.DecorationCategory.Left_Decor ||
                    dData.Type == Constants.DecorationCategory.Doors ||
                    dData.Type == Constants.DecorationCategory.Front_Mat)
                {
                    _itemTransform.Initialize(_id, name, data.desc, costString, Decoration_Collection_Data, dData.sprite,
                    Constants.ProductCategory.Decor, false, false);
                }
                else
                {
                    _itemTransform.Initialize(_id, name, data.desc, costString, Decoration_Collection_Data, dData.sprite,
                    Constants.ProductCategory.Decor, true, false);
                }
                    
                HelperGlobals.Instance.UpdateDecorationText(_effectsLabel, dData);
                break;
            case Constants.ProductCategory.Bag:
                // Bags hide the generic item and show the name label plus a tile grid built from
                // the bag's map. The effects label holds the description, belt slot count and cost
                // on three lines.
                _itemTransform.gameObject.SetActive(false);
                _goBagName.text = name;
                _goBagName.gameObject.SetActive(true);
                _ShowBagPreview(_id);
                _effectsLabel.text = string.Format("{0}\nBelt Slots: {1}\n{2}",
                                                   data.desc,
                                                   DataGlobals.Instance.GetBagData(_id).m_BeltSize,
                                                   costString);                     
                       
                break;
            case Constants.ProductCategory.Recipe:
                _itemTransform.gameObject.SetActive(false);
                _goRecipe.SetActive(true);

                // Recipes show what the result costs to make and its sell price, then a base item
                // and up to two ingredients.
                RecipeData recipeData = DataGlobals.Instance.GetRecipeData(data.name);
                EquipmentData itemData = DataGlobals.Instance.GetEquipmentById(recipeData.GetResultEquipmentId());
                _effectsLabel.text = string.Format("Cost to Make: [E68F8F]{0}[-]G Sell Price: [E68F8F]{1}[-]G\nRequires:",
                recipeData.GetCost(), itemData.GetCost());

                itemData = DataGlobals.Instance.GetEquipmentById(recipeData.base_item);
                _baseSprite.SetSprite(itemData.sprite);
                _baseLabel.text = string.Format("x[B8FFC1]1[-] {0}", itemData.name);

                // Only the first two ingredient table entries are shown, in the table's
                // enumeration order; a third entry stops the loop.
                int count = 0;
                foreach (KeyValuePair<string, int> pair in recipeData.GetIngredientTable())
                {
                    itemData = DataGlobals.Instance.GetEquipmentById(pair.Key);
                    if (count == 0)
                    {
                        _primarySprite.SetSprite(itemData.sprite);
                        _primaryLabel.text = string.Format("x[B8FFC1]{0}[-] {1}", pair.Value, itemData.name);
                    }
                    else if (count == 1)
                    {
                        _secondarySprite.SetSprite(itemData.sprite);
                        _secondaryLabel.text = string.Format("x[B8FFC1]{0}[-] {1}", pair.Value, itemData.name);
                    }
                    else break;
                    count++;
                }
                itemData = DataGlobals.Instance.GetEquipmentById(recipeData.GetResultEquipmentId());
                // The item slot shows the crafted result's sprite, not the recipe itself.
                _itemTransform.Initialize(_id, name, data.desc, costString, Merchandise_Collection_Data, itemData.sprite, 
                                          Constants.ProductCategory.Equipment, false, false);
                break;
            default:
                // Any category without its own branch is shown with no sprite collection, using
                // the product's own sprite name.
                _itemTransform.Initialize(_id, name, data.desc, costString, null, data.sprite, 
                                          Constants.ProductCategory.Equipment, false, false);
                break;
        }

        //turn off name if we aren't bag
        if (data.Type != Constants.ProductCategory.Bag)
        {
            _itemTransform.gameObject.SetActive(true);
            _goBagName.gameObject.SetActive(false);

        }
        // The recipe slots are hidden for every other category so a previous recipe's ingredients
        // do not stay on screen.
        if(data.Type != Constants.ProductCategory.Recipe)
        {
            _goRecipe.SetActive(false);
        }


        _effectsLabel.gameObject.SetActive (true);
        _buyButton.gameObject.SetActive(true);
        // Scrolls the detail view back to its start for the new content.
        _scrollInfo.ResetPosition();
    }

    /// <summary>
    /// Places one BagPreviewGrid tile per cell of the bag's map, 8 units apart, centred on the bag
    /// name label and raised by 10.
    /// </summary>
    private void _ShowBagPreview(string bagName)
    {        
        int[,] map = DataGlobals.Instance.GetBagType(bagName);
        int m = map.GetLength (0);
        int n = map.GetLength (1);
        int size = 8;    //8 pixels per tile

        // The division is integer division done before scaling. For a 5 by 4 map, startX = -5/2*8
        // = -16 and startY = -4/2*8+10 = -6, so columns sit at -16 to 16 and rows at -6 to 18.
        float startX = -m / 2 * size;
        float startY = -n / 2 * size + 10;
        Vector3 o = new Vector3(startX, startY, 0);
        HoverScript hoverScript; 
        Constants.GridTileType type = Constants.GridTileType.eNormal;        
        for (int i = 0; i < m; ++i )
        {
            for (int j = 0; j < n; ++j)
            {
                //place object
                GameObject go = NGUITools.AddChild(_goBag, BagPreviewGrid);
                go.transform.localPosition = new Vector3(i * size, j * size, 0) + o;
                
                //update
                UISprite sprite = go.GetComponent<UISprite>();
                // Each cell value is cast straight to a GridTileType and coloured by that type.
                type = (Constants.GridTileType)map[i, j];
                sprite.SetDimensions(size, size);
                sprite.color = Constants.GetTileColor(type);

                //callbacks
                hoverScript = go.GetComponent<HoverScript>();
                // Only cells that are not eNormal get hover callbacks, so normal cells show no
                // tooltip.
                if (type != Constants.GridTileType.eNormal)
                {
                    hoverScript.SetHoverCallbacks (Constants.GetGridTileTypeString (type), _OnHoverGrid, _OnHoverGridOut);
                }
            }
        }
    }

    private void _OnHoverGrid(string id)
    {
        // id is the tile type string registered in _ShowBagPreview and is shown with " Tile"
        // appended.
        GuiGlobals.Instance.Force2DTooltipAlpha(string.Format("{0} Tile", id), HelperGlobals.Instance.GetExtraCameraWorldPos(new Vector3(0,8,0)));
    }

    private void _OnHoverGridOut(string id)
    {
        GuiGlobals.Instance.ForceHide2DTooltip();
    }

    /// <summary>
    /// Charges the adjusted merchant price, not the base cost. When SubtractGold reports failure,
    /// only a message is shown and nothing is granted.
    /// </summary>
    protected void _OnBuyClick()
    {
        bool reopen = true;
        ProductData productData = DataGlobals.Instance.GetProductData(_id);
		if (!PlayerGlobals.Instance.SubtractGold(PlayerGlobals.Instance.GetUpdatedMerchStoreCost(productData.GetCost()), false))
        {
            //update current state to motivate player
            GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(", true, null, null);
            return;
        }
        else
        {            
            GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.CLICK,0);
            // Bags are granted by _id and other categories by productData.name, matching the
            // ownership checks in _OnOpen.
            switch (productData.Type)
            {
                case Constants.ProductCategory.Recipe:
                    PlayerGlobals.Instance.AddRecipe(productData.name);
                    break;
                case Constants.ProductCategory.Pet:
                    PlayerGlobals.Instance.AddPet(productData.name);
                    break;
                case Constants.ProductCategory.Decor:
                    PlayerGlobals.Instance.AddDecoration(productData.name);
                    break;
                case Constants.ProductCategory.Outfit:
                    PlayerGlobals.Instance.AddOutfit(productData.name);
                    break;
                case Constants.ProductCategory.Buff:
                case Constants.ProductCategory.Equipment:
                    PlayerGlobals.Instance.AddItemToStorage(productData.name, 1);
                    // Equipment and buffs go into storage and stay in the list, so it is not
                    // rebuilt and the detail panel stays on the same product.
                    reopen = false;
                    break;
                case Constants.ProductCategory.Bag:
                    PlayerGlobals.Instance.AddBag(_id);
                    break;
                case Constants.ProductCategory.Other:
                default:
                    // Other and any unlisted category are not granted in this switch and do not
                    // rebuild the list.
                    reopen = false;
                    break;
            }

            #region Analytics Purchase Info

            string eventName = "merchantPurchase";
            var parameters = new Dictionary<string, object>();
            parameters.Add("category", productData.category);
            parameters.Add("id", _id);
            // The gold is read after the subtraction, so the event records the balance left after
            // this purchase.
            parameters.Add("goldLeft", PlayerGlobals.Instance.GetGold());
            Analytics.CustomEvent(eventName, parameters);
            #endregion

            if (reopen)
            {
                // Reopening drops the now-owned product from the list and resets the panel;
                // _OnOpen also calls PauseShop again.
                _OnOpen();
            }
        }
    }
}
