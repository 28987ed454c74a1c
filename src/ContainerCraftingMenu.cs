using UnityEngine;
using static Constants;
using System.Collections.Generic;

/// <summary>
/// This script handles the crafting assembling operations windows.
/// Assembles ingredients into recipes. 
/// </summary>
public class ContainerCraftingMenu : BaseWindow
{
    public tk2dSpriteCollectionData Merchandise_Collection_Data; //! Collection data with all the items sprites
    public GameObject RecipeButton; //! Prefab used to populate the scroll view

    private UIButton _craftButton; //! Button you press to combine the recipe ingredients
    private Transform _recipeTransform; //! Transform of the information of a specific recipe
    private UILabel _labelCostToMake; //! Label for the cost to buy a recipe at the shop
    private UIButton _lessButton; //! Reduce number of items to craft
    private UIButton _moreButton; //! Increase number of item to craft
    private UILabel _labelCount; //! Label for how many items we want to craft
    private UIScrollView _scrollCraft; //! Scroll view with the recipes you want to assemble
    private UIGrid _gridCraft; //! Grid alignment for recipes scrollview
    private UIGrid _gridRecipe; //! Grid alignment for recipe ingredients
    private Transform _recipePane; //! Pane that shows the recipe ingredients required
    private GameObject _baseItem; //! Base item required for the recipe 
    private List<GameObject> _ingredients; //! Ingredients shown in this menu
    private List<UIButton> _sortButtons; //! Buttons to sort recipes category list
    private string _currRecipe; //! Id of the current recipe selected
    private SellablesCategory _currCategory; //! Category sorting of recipes
    private UIScrollView _panelInfo; //! Panel showing all stats from the result item of a recipe
    private ButtonObjectBuildItem _itemFocus; //! Item slot showing a detail top view of the recipe result sprite
    private UILabel _effectsLabel; //! All the stats of the item trying to be crafted
    private tk2dSprite _spriteResult; //! Sprite of the item being crafted

    /// <summary>
    /// On Awake we grab all the references we need, populate lists and set up UI delegate callbacks
    /// </summary>
    public override void _OnAwake()
    {
        int i = 0;
        // Set up the craft button and callback
        _craftButton = transform.Find("CraftButton").GetComponent<UIButton>();
        EventDelegate.Add(_craftButton.onClick, _OnCraftClick);

        // Recipe transform
        _recipeTransform = transform.Find("RecipeInfo");

        // Set up the less button and callback
        _lessButton = _recipeTransform.Find("LessArrow").GetComponent<UIButton>();
        EventDelegate.Add(_lessButton.onClick, _OnLessClick);

        // Set up the more button anc callback
        _moreButton = _recipeTransform.Find("MoreArrow").GetComponent<UIButton>();
        EventDelegate.Add(_moreButton.onClick, _OnMoreClick);

        // Get back the label for how many we want to craft
        _labelCount = _recipeTransform.Find("Count/Label").GetComponent<UILabel>();

        // Get back the label for the cost to craft the item
        _labelCostToMake = _recipeTransform.Find("Cost").GetComponent<UILabel>();

        // Get back the craft panel
        _scrollCraft = transform.Find("Panel_CraftScrollview").GetComponent<UIScrollView>();
        _gridCraft = _scrollCraft.transform.Find("Grid").GetComponent<UIGrid>();

        // Recipe panel
        _recipePane = transform.Find("RecipePane");
        // Get the base object
        _baseItem = _recipePane.Find("BaseItem").gameObject;
        _baseItem.transform.GetComponent<HoverScript>().SetHoverCallbacks("BaseItem", _HoverIngredient, _HoverOutIngredient);

        // Get all the ingredients and set them up
        _ingredients = new List<GameObject>();
        for (i = 0; i < _recipePane.childCount; i++)
        {
            Transform childTransf = _recipePane.GetChild(i);
            if (childTransf.name == "BaseItem")
            {
                continue;
            }
            // Assumes BaseItem is the first child of the pane: later children are inserted at i -
            // 1, so slot index equals ingredient index. If BaseItem sat anywhere else, the first
            // child would be inserted at -1 and throw.
            _ingredients.Insert(i - 1, childTransf.gameObject);
            HoverScript hover = _ingredients[i - 1].transform.GetComponent<HoverScript>();
            // The hover id is the slot index as text; _HoverIngredient parses it back to index the
            // recipe's ingredient list.
            hover.SetHoverCallbacks((i - 1).ToString(), _HoverIngredient, _HoverOutIngredient);
            
            // Slots start hidden; _OnRecipeClicked turns on only as many as the selected recipe
            // has ingredients.
            _ingredients[i - 1].SetActive(false);
        }

        // Get all the sort buttons and set up their sort callbacks
        EventDelegate callback;
        Transform sortPane = transform.Find("SortButtons");
        _sortButtons = new List<UIButton>();
        for (i = 0; i < sortPane.childCount; i++)
        {
            Transform childTransf = sortPane.GetChild(i);
            _sortButtons.Insert(i, childTransf.GetComponent<UIButton>());
            // Bound by method name, so renaming _OnSortClick breaks sorting silently. The one
            // parameter receives the category set below.
            callback = new EventDelegate(this, "_OnSortClick");
            // The sort button's child order fixes its category: child 0 is All, 1 Weapon, 2 Armor,
            // 3 Other. Any child beyond index 3 also falls through to All.
            switch (i)
            {
                case 3: callback.parameters[0].value = SellablesCategory.Other; break;
                case 2: callback.parameters[0].value = SellablesCategory.Armor; break;
                case 1: callback.parameters[0].value = SellablesCategory.Weapon; break;
                default: callback.parameters[0].value = SellablesCategory.All; break;
            }
            _sortButtons[i].transform.GetComponent<UIButton>().onClick.Add(callback);
        }
        
        // Get back the scroll view Panel for the item information
        _panelInfo = transform.Find("Panel_CraftInfoScrollview").GetComponent<UIScrollView>();
        _itemFocus = _panelInfo.transform.Find("Item").GetComponent<ButtonObjectBuildItem>();
        _effectsLabel = _panelInfo.transform.Find("Effects").GetComponent<UILabel>();

        // Get back the sprite where will will show the craft effect
        _spriteResult = transform.Find("ResultGraphic").GetComponent<tk2dSprite>();
        _spriteResult.gameObject.SetActive(false);
     }

    /// <summary>
    /// Callback sent when mouse pointer is on the focused item
    /// </summary>
    /// <param name="id">Id to check for inventory ingredients.</param>
    private void _HoverIngredient(string id)
    {
        if (_currRecipe == null)
        {
            HelperGlobals.Instance.SendMessage("Current recipe you are trying to craft is null", DebugType.Warning);
            return;
        }

        RecipeData recipeReference = DataGlobals.Instance.GetRecipeData(_currRecipe);
        EquipmentData data;
        if (id == "BaseItem")
        {
            data = DataGlobals.Instance.GetEquipmentById(recipeReference.base_item);
        }
        else
        {
            int int_id = 0;
            if (!int.TryParse(id, out int_id))
            {
                HelperGlobals.Instance.SendMessage("Cannot parse int from ingredient name", DebugType.Error);
                return;
            }
            // Indexes the ingredient list directly with the parsed slot number. A slot index
            // beyond the recipe's ingredients would throw.
            data = DataGlobals.Instance.GetEquipmentById(recipeReference.GetIngredients()[int_id]);
        }

        GuiGlobals.Instance.Show2DTooltip(data.name, HelperGlobals.Instance.GetExtraCameraWorldPos());
    }

    /// <summary>
    /// Stop sending tooltip messages
    /// </summary>
    /// <param name="id">Identifier.</param>
    private void _HoverOutIngredient(string id)
    {
        GuiGlobals.Instance.ForceHide2DTooltip();
    }

    /// <summary>
    /// When the menu opens we we populate the recipe list
    /// </summary>
    public override void _OnOpen()
    {
        // Lists recipes before clearing the selection so the window opens with no recipe picked
        // and a count of 1.
        _PopulateRecipes();
        _HideIngredients();
        base._OnOpen();
    }

    /// <summary>
    /// Populates the scroll view with all the recipes we own
    /// </summary>
    private void _PopulateRecipes()
    {
        HelperGlobals.Instance.DestroyAllChildren(_gridCraft.transform);
        // For each recipe in our player's inventory populate the scroll view of recipes
        foreach (string recipeId in PlayerGlobals.Instance.GetOwnedRecipes())
        {
            RecipeData data = DataGlobals.Instance.GetRecipeData(recipeId);
            // All shows every owned recipe; any other category keeps only recipes whose category
            // matches exactly.
            if (data.GetCategoryEnum() != _currCategory && _currCategory != SellablesCategory.All) {
                continue;
            }
            GameObject recipeObj = NGUITools.AddChild(_gridCraft.gameObject, RecipeButton);
            ButtonRecipe recipeButton = recipeObj.GetComponent<ButtonRecipe>();
            string cost_string = data.GetCost().ToString();
            // A cost changed by the player's craft modifier is shown tinted and starred, for
            // example "*1,200". An unchanged cost is shown as the plain number.
            if (PlayerGlobals.Instance.GetUpdatedCraftCost(data.GetCost()) != data.GetCost())
            {
                cost_string = string.Format("[99ffff]*{0:n0}[-]", PlayerGlobals.Instance.GetUpdatedCraftCost(data.GetCost()));
            }
            recipeButton.SetInfo(recipeId, DataGlobals.Instance.GetEquipmentById(data.GetResultEquipmentId()).name, cost_string, DataGlobals.Instance.GetEquipmentById(data.GetResultEquipmentId()).sprite, _OnRecipeClicked, null);
        }

        // The grid is repositioned between two scroll resets, so the list returns to the top both
        // before and after the new buttons are laid out.
        _scrollCraft.ResetPosition();
        _gridCraft.repositionNow = true;
        _scrollCraft.ResetPosition();
    }

    /// <summary>
    /// Callback for when the clicked a specific recipe in the crafting scroll view list.
    /// </summary>
    /// <param name="recipeId">Identifier for the specific recipe being selected</param>
    private void _OnRecipeClicked(string recipeId)
    {
        _spriteResult.gameObject.SetActive(false);

        _craftButton.isEnabled = true;
        string prefix = string.Empty;

        _currRecipe = recipeId;

        RecipeData recipeReference = DataGlobals.Instance.GetRecipeData(_currRecipe);

        // The count comes from the quantity label, which _HideIngredients resets to 1 and the
        // arrows change. If it can't be parsed, the panel is left as it was and the recipe is
        // already marked current.
        int count = 1;
        // Try to parse the integer count
        if (!int.TryParse(_labelCount.text, out count))
        {
            HelperGlobals.Instance.SendMessage("Trying to parse craft label FAIL", DebugType.Error);
            return;
        }
        
        int cost = PlayerGlobals.Instance.GetUpdatedCraftCost(recipeReference.GetCost());
        // The cost shown is the total for the whole batch: a modified unit cost of 150 with a
        // count of 3 shows "*450".
        int totalCost = cost * count;
        string cost_string = cost.ToString();
        if (cost != recipeReference.GetCost())
        {
            cost_string = string.Format("[99ffff]*{0:n0}[-]", totalCost);
        } else
        {
            cost_string = string.Format("[ffffff]{0:n0}[-]", totalCost);
        }

        _labelCostToMake.text = cost_string;

        // Set up sprite, have to be added into a collection of sprites in inspector to do this
        EquipmentData data = DataGlobals.Instance.GetEquipmentById(recipeReference.base_item);
        _baseItem.transform.Find("Graphic").GetComponent<tk2dSprite>().SetSprite(data.sprite);

        // The base item shows red when the stock is below the count, green otherwise, as
        // "needed/stored", for example "3/5". One base item is needed per craft.
        if (count > PlayerGlobals.Instance.GetStoredItemAmount(recipeReference.base_item))
        {
            prefix = "[E68F8F]";
        }
        else
        {
            prefix = "[B7FFC1]";
        }
        prefix += string.Format("{0}[-]/{1}", count, PlayerGlobals.Instance.GetStoredItemAmount(recipeReference.base_item));
        _baseItem.transform.Find("Label").GetComponent<UILabel>().text = prefix;
        _baseItem.gameObject.SetActive(true);

        // For all the ingredients, disabled all childrens and re-activate from our current data
        foreach (GameObject ingredient in _ingredients)
        {
            ingredient.SetActive(false);
        }
        for (int i = 0; i < recipeReference.ingredients.Count; i++)
        {
            // Only four ingredient slots are filled (indices 0–3), even when the recipe lists more
            // ingredients. This also assumes the pane has at least four non-base children.
            if (i > 3)
            {
                break;
            }
            data = DataGlobals.Instance.GetEquipmentById(recipeReference.ingredients[i]);
            _ingredients[i].transform.Find("Graphic").GetComponent<tk2dSprite>().SetSprite(data.sprite);
            // Each ingredient needs its per-item amount times the count. For example, 2 per item
            // with a count of 3 needs 6, shown red if fewer than 6 are stored.
            if (recipeReference.GetIngredientAmount(recipeReference.ingredients[i]) * count > PlayerGlobals.Instance.GetStoredItemAmount(recipeReference.ingredients[i]))
            {
                prefix = "[E68F8F]";
            }
            else
            {
                prefix = "[B7FFC1]";
            }
            prefix += string.Format("{0}[-]/{1}", recipeReference.GetIngredientAmount(recipeReference.ingredients[i]) * count, PlayerGlobals.Instance.GetStoredItemAmount(recipeReference.ingredients[i]));
            _ingredients[i].transform.Find("Label").GetComponent<UILabel>().text = prefix;
            _ingredients[i].gameObject.SetActive(true);
        }

        // Get data 
        EquipmentData result = DataGlobals.Instance.GetEquipmentById(recipeReference.GetResultEquipmentId());
        _itemFocus.InitializeCraft(_currRecipe, recipeReference.name, result.desc, string.Format("Sell Price: [B7FFC1]{0} Gold[-]", result.GetCost()), result.sprite);

        HelperGlobals.Instance.UpdateEquipmentEffects(_effectsLabel, result);

        _itemFocus.gameObject.SetActive(true);
        _effectsLabel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Sort depending on the category type
    /// </summary>
    /// <param name="category">Category.</param>
    private void _OnSortClick(SellablesCategory category)
    {
        _currCategory = category;
        _HideIngredients();
        _PopulateRecipes();
    }

    /// <summary>
    /// Updates the craft quantity label
    /// </summary>
    /// <param name="n">N.</param>
    private void _UpdateLabelText(int n)
    {
        _labelCount.text = string.Format("{0}", n);
    }

    /// <summary>
    /// Reduces the number of items to be created
    /// </summary>
    private void _OnLessClick()
    {
        if (_currRecipe == null)
        {
            return;
        }

        int count = 1;
        // If parsing fails, TryParse sets count to 0, not 1. The count is then left as is, since
        // it only goes down while above 1.
        int.TryParse(_labelCount.text, out count);
        

        // The count never goes below 1.
        if (count > 1)
        {
            count--;
        }
        
        _UpdateLabelText(count);
        _OnRecipeClicked(_currRecipe);
    }

    /// <summary>
    /// Increases the number of items to be created
    /// </summary>
    private void _OnMoreClick()
    {
        if (_currRecipe == null)
        {
            return;
        }

        int count = 1;
        int.TryParse(_labelCount.text, out count);

        RecipeData data = DataGlobals.Instance.GetRecipeData(_currRecipe);

        // The count goes up only if both the ingredients and the base item stock cover count + 1.
        // Otherwise the count stays the same and a message is shown.
        if (PlayerGlobals.Instance.HasCraftIngredients(_currRecipe, count + 1) && PlayerGlobals.Instance.GetStoredItemQuantity(data.base_item) >= count + 1)
        {
            count++;
        }
        else
        {
            GuiGlobals.Instance.ShowSimpleMessage("Not enough resources to craft this item", true, null, null);
        }

        _UpdateLabelText(count);
        // Re-selecting the recipe redraws the cost and the needed/stored labels for the new count.
        _OnRecipeClicked(_currRecipe);
    }

    /// <summary>
    /// Callback for when we click the craft button, this removes the resources from the character's inventory
    /// and adds in the crafted item on success
    /// </summary>
    private void _OnCraftClick()
    {
        if (_currRecipe == null)
        {
            return;
        }

        RecipeData recipeReference = DataGlobals.Instance.GetRecipeData(_currRecipe);
        
        int count = 1;
        // Try to parse the integer count
        if (!int.TryParse(_labelCount.text, out count))
        {
            return;
        }

        // Resources are removed and the item is given only by TryCraftItem. This window only
        // reports the outcome.
        if (PlayerGlobals.Instance.TryCraftItem(_currRecipe, count))
        {
            _spriteResult.SetSprite(DataGlobals.Instance.GetEquipmentById(recipeReference.GetResultEquipmentId()).puzzle_sprite);
            
            // The coroutine clears the selection at once, so further arrow or craft clicks return
            // early until another recipe is picked.
            StartCoroutine(_HideIngredientsCoroutine(true));
        }
        else
        {
            GuiGlobals.Instance.ShowSimpleMessage("Not enough resources.", true, null, null);

            StartCoroutine(_HideIngredientsCoroutine(false));
        }

        // The button is disabled after the coroutine starts. The coroutine runs to its first wait
        // before this line, so its own re-enable only happens after the delay.
        _craftButton.isEnabled = false;
        
    }

    /// <summary>
    /// Hides the visual ingredients currently showing
    /// </summary>
    private void _HideIngredients()
    {
        // With no recipe current, the hover, arrow and craft handlers all bail out.
        _currRecipe = null;

        _labelCostToMake.text = string.Empty;
        
        // Resets all the ingredients in the pane to be off
        foreach (Transform child in _recipePane)
        {
            child.gameObject.SetActive(false);
        }

        _UpdateLabelText(1);
        _itemFocus.gameObject.SetActive(false);
        _effectsLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// After crafting the result is shows and effect, then all children are disabled
    /// </summary>
    /// <returns>The ingredients coroutine.</returns>
    private System.Collections.IEnumerator _HideIngredientsCoroutine(bool success)
    {
        _HideIngredients();
        // The short pause separates clearing the panel from the success effect. On failure, only
        // this pause passes before the button is re-enabled.
        yield return new WaitForSeconds(0.2f);
        if (success)
        {
            GuiGlobals.Instance.PlaySoundEffect(SoundEffect.ACHIEVEMENT, 0);
            GuiGlobals.Instance.PlayParticleEffectOneShot(ParticleEffect.BadgeEffect2, _spriteResult.transform, Vector3.zero);
            _spriteResult.gameObject.SetActive(true);
            // The result sprite stays visible for 1.5 seconds, about as long as the particle
            // burst.
            yield return new WaitForSeconds(1.5f);
        }
        _spriteResult.gameObject.SetActive(false);
        // Re-enables crafting, but _currRecipe is null now, so a click does nothing until a recipe
        // is picked.
        _craftButton.isEnabled = true;
    }

    /// <summary>
    /// We unpause the shop button when we close
    /// </summary>
    public override void _OnClose()
    {
        _HideIngredients();
        // Closing mid-coroutine hides the result and re-enables the button here. A still-running
        // coroutine may show the sprite again later.
        _spriteResult.gameObject.SetActive(false);
        _craftButton.isEnabled = true;

        // Unpause the shop button
        GuiGlobals.Instance.UnpauseShop();

        base._OnClose();
    }
}
