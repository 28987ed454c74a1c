/*
 * A product item whose category string is mapped to a ProductCategory. Decor products take their
 * price from the decoration data found by name rather than from the base cost.
 */
using System;

public class ProductData : BaseItemData {
	public Constants.ProductCategory Type;

	public ProductData(string category, string sprite, string name, string desc,
	                   int cost, string unlock) 
		: base(category, sprite, name, desc, cost, unlock) {

		this.Type = Constants.GetProductCategoryEnum(category);
	}

	public override int GetCost () {
		if(this.Type == Constants.ProductCategory.Decor) {
			DecorationData data = DataGlobals.Instance.GetDecorationData(this.name);
			return data.GetCost();
		}
		return base.GetCost();
	}
}
