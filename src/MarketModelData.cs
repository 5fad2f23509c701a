/*
 * Holds the plain data classes that DataClass.ToObject fills from the server's JSON.
 * MarketServerData wraps categories, currencies and pay types; each category holds items, and each
 * item holds subscriptions. MarketLicenseArray carries licenses as date ranges, each with a list
 * of product ids.
 */
using UnityEngine;
using System.Collections.Generic;

public class MarketModelData {
	

}

[System.Serializable]
public class LicenseServerData
{
	public List<LicenseInfo> response;
}
[System.Serializable]
public class LicenseInfo
{
	public string _id;
	public string _id_user;
	public MarketCategoryRequestObject subscr;
	public string beginDate;
	public string endDate;
	public bool isActive;
	public bool autoRenewal;
}
[System.Serializable]
public class MarketServerData
{
	public MarketList response;
}

[System.Serializable]
public class MarketBuyRequestObject
{
	public MarketCategoryRequestObject subscr;
	public string currency;
	public string paysystem;
	public double price;
	public float test_price;
	public string userName;
}

[System.Serializable]
public class MarketCategoryRequestObject
{
	public List<MarketCategory> categories;
}

[System.Serializable]
public class MarketList
{
	public List<MarketCategory> categories;
	public List<MarketCurrency> currencies;
	public List<MarketPayType> pay_types;

}

[System.Serializable]
public class MarketCategory
{
	public int mc_id;
	public int mc_parent_id;
	public string mc_name;
	public int mc_type_id;
	public float mc_base_price;
	public List<MarketItem> shop_items;

	/// <summary>
	/// Copies only the scalar fields; shop_items stays null, so a caller must assign a list before
	/// adding items.
	/// </summary>
	public MarketCategory GetSimpleClone()
	{
		return new MarketCategory(){
			mc_id=mc_id,
			mc_parent_id = mc_parent_id,
			mc_name = mc_name,
			mc_type_id = mc_type_id,
			mc_base_price = mc_base_price	
		};
	}

}
[System.Serializable]
public class MarketItem
{
	public int mi_id;
	public string mi_name;
	public int mi_mc_id;
	public float mi_price_coef;
	public bool mi_active;
	public List<Subscription> mi_subscriptions;
	public string mi_desc;
	public float mi_sale_coef;
	public object[] mi_restriction;
	public List<int> mi_package_items;

	/// <summary>
	/// Leaves mi_subscriptions null for the caller to fill. mi_package_items and mi_restriction are
	/// shared with the source rather than copied, so changing their contents changes both items.
	/// </summary>
	public MarketItem GetSimpleClone()
	{
		return new MarketItem(){
			mi_id=mi_id,
			mi_mc_id=mi_mc_id,
			mi_name=mi_name,
			mi_desc=mi_desc,
			mi_package_items=mi_package_items,

			mi_price_coef=mi_price_coef,
			mi_active=mi_active,
			mi_sale_coef=mi_sale_coef,
			mi_restriction=mi_restriction};
	}

}

[System.Serializable]
public class Subscription
{
	public int ms_id;
	public int ms_mi_id;
	public int ms_period_id;
	public bool ms_recommended;
	public bool ms_active;
	public float ms_price;
	public int mp_id;
	public int mp_value;
	public int mp_type_id;
	public float mp_sale_coef;
	public string mp_formula;
	public int mpt_id;
	public string mpt_name;
	public string mpt_mask;
	public float mpt_factor;
	/// <summary>
	/// MarketModel hands this to the purchase controller only when it is neither null nor empty.
	/// </summary>
	public string ms_sided_id;

	/// <summary>
	/// Every field is a value type or a string, so this copy shares no mutable state with the
	/// source.
	/// </summary>
	public Subscription GetSimpleClone()
	{
		return new Subscription(){
			ms_id=ms_id, ms_sided_id=ms_sided_id, ms_mi_id=ms_mi_id, ms_period_id=ms_period_id, ms_recommended=ms_recommended, ms_active=ms_active, ms_price=ms_price, mp_id=mp_id, mp_value=mp_value, mp_type_id=mp_type_id, mp_sale_coef=mp_sale_coef, mp_formula=mp_formula, mpt_id=mpt_id, mpt_name=mpt_name, mpt_mask=mpt_mask, mpt_factor=mpt_factor};
	}

}

[System.Serializable]
public class MarketCurrency
{
	public int mcr_id;
	public string mcr_name;
	public string mcr_shortname;
	public float mcr_coef;
}

[System.Serializable]
public class MarketLicenseArray
{
	/// <summary>
	/// When several licenses list the same product id, the earlier one wins the MarketModel lookup.
	/// </summary>
	public List<MarketInternalLicense> response;

}

[System.Serializable]
public class MarketInternalLicense
{
	public string dateFrom;
	public string dateTo;
	public List<int> items;

}
public class MarketPayType
{
	/// <summary>
	/// MarketModel sorts pay types by this id and looks them up by it.
	/// </summary>
	public int mps_id;
	public string mps_name;
	public string mps_logo;
	public float mps_coef;
}
