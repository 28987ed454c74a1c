/*
 * A recipe item. It parses the ingredient string into an id-to-amount table, keeps the table's
 * keys as a list, and builds a "Materials required" description naming the base item and then each
 * ingredient with its amount. The category is mapped to Armor, Weapon or Other. The equipment the
 * recipe produces is identified by its sprite field.
 */
using System;
using System.Collections.Generic;

public class RecipeData : BaseItemData {
	public string base_item;
	public List<string> ingredients;
	public Dictionary<string, int> ingredientTable;

	protected Constants.SellablesCategory _sellables_category;

	public RecipeData(string category, string sprite, string name, string desc,
	                  int cost, string unlock, string base_item, string ingredients) 
		: base(category, sprite, name, desc, cost, unlock) {
		this.base_item = base_item;

		this.ingredientTable = HelperGlobals.Instance.ParseStringIntTable(ingredients, false, ';', ':');
		// The list holds each ingredient id once, without amounts, in the dictionary's enumeration
		// order.
		this.ingredients = new List<string>(this.ingredientTable.Keys);

		this.desc = "Materials required: ";
		// For example, base "sword" with ingredients "iron:2;gem:1" gives "Materials required: 1x
		// Sword, 2x Iron, 1x Gem", with each name colour-tagged.
		this.desc += string.Format("1x [e574e5]{0}[-]", DataGlobals.Instance.GetEquipmentById(base_item).name);
		foreach(KeyValuePair<string, int> kvp in this.ingredientTable) {
			this.desc += string.Format(", {0}x [e574e5]{1}[-]", kvp.Value, DataGlobals.Instance.GetEquipmentById(kvp.Key).name);
		}

		// The match ignores case, and any other category becomes Other.
		switch(category.ToLower()) {
		case "armor":
			this._sellables_category = Constants.SellablesCategory.Armor;
			break;
		case "weapon":
			this._sellables_category = Constants.SellablesCategory.Weapon;
			break;
		default:
			this._sellables_category = Constants.SellablesCategory.Other;
			break;
		}
	}

	public Constants.SellablesCategory GetCategoryEnum() {
		return this._sellables_category;
	}

	public List<string> GetIngredients() {
		return this.ingredients;
	}

	public int GetIngredientAmount(string id) {
		// The dictionary indexer throws KeyNotFoundException for an id that is not in the recipe.
		return this.ingredientTable[id];
	}

	public Dictionary<string, int> GetIngredientTable() {
		return this.ingredientTable;
	}

	public string GetResultEquipmentId() {
		return this.sprite;
	}

	public EquipmentData GetEquipmentData() {
		return DataGlobals.Instance.GetEquipmentById(this.GetResultEquipmentId());
	}
}
