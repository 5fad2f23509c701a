/*
 * Loads the shop catalogue and the user's internal licenses from the server, then holds the market
 * screens' current selection. Init registers OnServerData for job results and queues both
 * requests. OnServerData sends each finished job, by agent and method, to ProcessMarketItems or
 * ProcessLicenses, which deserialize the JSON, fill the public fields and fire
 * UpdateMarketVisuals. After the catalogue loads, a built recommended category goes to index 0,
 * default selections are set and subscription side ids go to the purchase controller. The SetUp
 * and Get methods read or change that state, so market_data and the lists must be loaded first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MarketModel  {
	private string lecture_default_name = string.Empty;
	public int lecture_default_id = 33;
	public bool inited = false;
	public MarketServerData market_data = null;
	public MarketCategory current_market_category = null;
	public MarketItem current_market_item = null;
	/// <summary>
	/// Only SetUpCurrentSubscriptionByID sets this; loading the catalogue does not reset it.
	/// </summary>
	public Subscription current_market_item_subscription = null;
	public List<MarketCurrency> currencies = null;
	public List<MarketPayType> pay_types = null;
	public MarketLicenseArray license_data = null;
	private MarketPayType _default_pay_type = null;
	private MarketCurrency _default_currency = null;
	public MarketCategory recommend_category = null;
	
	public MarketModel()
	{
	}

	public void Purge()
	{
	}
	
	
	public void Init()
	{
		// The handler is registered before the request is queued, so the reply cannot arrive with
		// nobody listening; it receives every JobResult, not only market ones.
		EventDispatcher.Add( EventName.JobResult,OnServerData );
		SendMarketDataRequest();
	}

	
	private void SendMarketDataRequest()
	{
		QueueServerRequestData data = new QueueServerRequestData();
		data.queueAgent = Agent.NODE_JS_AGENT;
		data.queueMethod = Method.GET_MARKET_ITEMS;
		data.queueKey = Caltevex.Lib.EncodeJsonString("{}");
		data.timeout = 0.1f;
		MainModel.instance.AddQueueRequest(data);
		GetMarketLicensesFromServer();
	}

	public void GetMarketLicensesFromServer()
	{
		QueueServerRequestData data = new QueueServerRequestData();
		data.queueAgent = Agent.NODE_JS_AGENT;
		data.queueMethod = Method.GET_LICENSE_INTERNAL;
		data.queueKey = Caltevex.Lib.EncodeJsonString("{}");
		data.timeout = 0.2f;
		MainModel.instance.AddQueueRequest(data);
	}

	private void OnServerData(object[] args)
	{
		DC_Job job;
		job = (DC_Job) args[0];
		if (job.method.agentName == Agent.NODE_JS_AGENT && job.method.name == Method.GET_MARKET_ITEMS) 
		{
			ProcessMarketItems(job.result);
		}
		if (job.method.agentName == Agent.NODE_JS_AGENT && job.method.name == Method.GET_LICENSE_INTERNAL) 
		{
			ProcessLicenses(job.result);
		}
	}

	private void ProcessMarketItems(string data)
	{
		string decoded = Caltevex.Lib.DecodeJsonString(data);
		
		market_data = DataClass.ToObject<MarketServerData>(decoded);
		// Must run before the selection below: when any subscription is recommended, the new
		// category is inserted at index 0, so it becomes current_market_category and its first
		// item becomes current_market_item.
		CreateRecommendCategory();
		current_market_category = market_data.response.categories[0];
		current_market_item = market_data.response.categories[0].shop_items[0];
		currencies = market_data.response.currencies;
		pay_types = market_data.response.pay_types;
		// Orders pay types by ascending mps_id, e.g. ids 3, 1, 2 become 1, 2, 3, so the
		// pay_types[0] fallback is the lowest id.
		pay_types.Sort(delegate(MarketPayType x, MarketPayType y) {
			if (x.mps_id > y.mps_id)
			{
				return 1;
			}
			else if (x.mps_id < y.mps_id)
			{
				return -1;
			}
			else
				return 0;
		});
		if(PlayerPrefs.GetString("curr")!=null)	
		{
			// GetCurrencyByCode also makes the match the default currency, fires
			// UpdateMarketVisuals and writes the code back to the same pref; an unknown code
			// changes nothing.
			GetCurrencyByCode( PlayerPrefs.GetString( "curr")  );
		}
		
		EventDispatcher.SendEvent( EventName.UpdateMarketVisuals );
		EventDispatcher.SendEvent( EventName.BottomMenuMarketButtonVisible,true);
		inited = true;
		foreach (MarketCategory item in market_data.response.categories ) {
			if(item.mc_name == lecture_default_name)
				lecture_default_id = item.mc_id;
		}
		// Runs after the saved-currency lookup, so when a currency with short name RUB exists,
		// _default_currency holds it afterwards.
		foreach (MarketCurrency item in currencies) {
			if(item.mcr_shortname == "RUB"){
				_default_currency  = item;
				break;
			}
		}

		RegisterMarketItemInController();
		
	}
	private void RegisterMarketItemInController()
	{
		// The recommended category is already inserted and holds the same Subscription objects, so
		// a recommended subscription's side id is passed once for each list it appears in.
		foreach (MarketCategory cat in market_data.response.categories) {
			foreach (MarketItem item in cat.shop_items) {
				foreach (Subscription sub in item.mi_subscriptions) {
					if(!String.IsNullOrEmpty(sub.ms_sided_id) )
					{
						PurchaseController.google_controller.AddItemToMarketcontroller(sub.ms_sided_id);
					}
				}
			}
			
		}
		PurchaseController.google_controller.InitGoogleMarketController();
	}
	private void CreateRecommendCategory()
	{
		recommend_category = new MarketCategory();
		recommend_category.mc_name = "Рекомендованное";
		recommend_category.shop_items = new List<MarketItem>();
		MarketItem recommended_item = null;
		foreach (MarketCategory cat in market_data.response.categories) {
			foreach (MarketItem item in cat.shop_items) {
				foreach (Subscription sub in item.mi_subscriptions) {
					if(sub.ms_recommended)
					{
						// A new clone starts whenever the item changes. E.g. item A with
						// recommended subs s1 and s2, then item B with s3, gives two entries: A
						// holding [s1, s2] and B holding [s3]. Each clone gets its own
						// subscription list, so the original item's list stays untouched.
						if(recommended_item == null || recommended_item.mi_id != item.mi_id)
						{
							recommended_item = item.GetSimpleClone();
							recommended_item.mi_subscriptions = new List<Subscription>();
							recommend_category.shop_items.Add( recommended_item );
						}
						recommended_item.mi_subscriptions.Add( sub );
					}
				}
			}
		}
		// With no recommended subscription, the category list stays as the server sent it.
		if(recommend_category.shop_items.Count>0)
			market_data.response.categories.Insert( 0,recommend_category);
	}
	
	private void ProcessLicenses(string data)
	{
		string decoded = Caltevex.Lib.DecodeJsonString(data);
		
		license_data = DataClass.ToObject<MarketLicenseArray>(decoded);

		EventDispatcher.SendEvent( EventName.UpdateMarketVisuals);
			
	}
	
	public void SetUpCurrentCategoryByName( string name )
	{
		var i = 0;
		for (i = 0; i<market_data.response.categories.Count; i++)
		{			
			// The first category with an exact name match wins; with no match, both selections
			// stay as they were.
			if( market_data.response.categories[i].mc_name == name )
			{
				current_market_category = market_data.response.categories[i];
				current_market_item = market_data.response.categories[i].shop_items[0];
				break;
			}
		}
		
	}
	
	public void SetUpCurrentItemByID( int id )
	{
		if( current_market_category!=null)
		{
			var i = 0;
			for (i = 0; i < current_market_category.shop_items.Count; i++)
			{
				
				if (current_market_category.shop_items[i].mi_id == id)
				{
					current_market_item = current_market_category.shop_items[i];
					break;
				}
			}
		}
		// Fired whether or not an item matched or a category is set.
		EventDispatcher.SendEvent( EventName.SpeechBreak );
	}

	public void SetUpCurrentSubscriptionByID( int id )
	{
		if( current_market_item!= null )
		{
			var i = 0;
			for (i = 0; i < current_market_item.mi_subscriptions.Count; i++)
			{		
				if (current_market_item.mi_subscriptions[i].ms_id == id)
				{
					current_market_item_subscription = current_market_item.mi_subscriptions[i];
					break;
				}
			}
		}
	}
	
	public MarketCurrency GetCurrencyByCode( string code)
	{
		foreach (MarketCurrency item in currencies) {
			if(item.mcr_shortname == code)
			{
				_default_currency = item;
				EventDispatcher.SendEvent( EventName.UpdateMarketVisuals );
				PlayerPrefs.SetString("curr",_default_currency.mcr_shortname);
				return item;

			}
		}
		return null;

	}

	public string GetLicenseInfoByProductID(int product_id )
	{
		if(license_data != null)
		{
			if(license_data.response.Count>0)
			{

				foreach (MarketInternalLicense item in license_data.response) {
					foreach (int item2 in item.items) {
						if(item2 == product_id)
						{
							// Returns the start date of the first license whose item list contains
							// the id; null when none does or no license data has loaded.
							return item.dateFrom;
						}
					}
				}
				return null;
			}
			else
				return null;
		}
		else
			return null;
	}

	public MarketPayType GetPayTypeByID( int id)
	{
		foreach (MarketPayType pt in pay_types)
		{
			if( pt.mps_id == id)
			{
				// A successful lookup also becomes the pay type that GetDefaultPayType returns.
				_default_pay_type = pt;
				return pt;
			}
		}
		return null;
	}

	public MarketPayType GetPayTypeByName( string name)
	{
		foreach (MarketPayType pt in pay_types)
		{
			if( pt.mps_name == name)
			{
				_default_pay_type = pt;
				return pt;
			}
		}
		return null;
	}

	public MarketCurrency GetDefaultCurrency()
	{
		if(_default_currency==null){
			return currencies[0];
		}
		return _default_currency;
	}


	public MarketPayType GetDefaultPayType()
	{
		if( _default_pay_type == null )
		{
			// The fallback is returned without being stored, so this search repeats on each call
			// until a lookup sets a default.
			foreach( MarketPayType pt in pay_types ){
				if(pt.mps_name == "PayPal")
				{
					return pt;
				}
			}
			return pay_types[ 0 ];
		}
		return _default_pay_type;
	}
	public MarketCategory GetCategoryByID(int id)
	{
		// The recommended category keeps mc_id 0 and sits first, so asking for id 0 returns it
		// before any server category with that id.
		foreach (MarketCategory cat in market_data.response.categories) {
			if(cat.mc_id==id)
				return cat;
		}
		return null;
	}

}
