// The Java agent's payment jobs: an order for a market subscription (PayPal: the payment page URL; Google: the product to buy) and the
// Google Play token, which the stand-in cannot verify, so no order is ever paid.
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public partial class JavaAgent : Agent
	{
		// MarketBuyRequestObject {"subscr":{"categories":[{..."shop_items":[{mi_id,..."mi_subscriptions":[{ms_id,...}]}]}]},
		// "currency","paysystem":"PayPal"|"Google","price","test_price","userName"} -> PayPal: the payment page URL as plain text;
		// Google: {transactionId, productId, packageName, token}. The price is the catalogue's, in the currency and pay system asked.
		public string getPaymentUrl(Job job)
		{
			JObject q = job.Data;
			JToken asked = q.SelectToken("subscr.categories[0].shop_items[0]");
			int itemId = asked == null ? 0 : (int)asked["mi_id"];
			int subscriptionId = asked == null ? 0 : (int?)asked.SelectToken("mi_subscriptions[0].ms_id") ?? 0;
			JObject market = NodeJSAgent.Market();
			JToken item = market["categories"].SelectMany(c => c["shop_items"]).FirstOrDefault(i => (int)i["mi_id"] == itemId);
			JToken subscription = item == null ? null : item["mi_subscriptions"].FirstOrDefault(s => (int)s["ms_id"] == subscriptionId);
			JToken currency = market["currencies"].FirstOrDefault(c => (string)c["mcr_shortname"] == (string)q["currency"]);
			JToken payType = market["pay_types"].FirstOrDefault(p => (string)p["mps_name"] == (string)q["paysystem"]);
			if (subscription == null || !(bool)item["mi_active"] || currency == null || payType == null)
				throw new JobError("Нет такой услуги, валюты или способа оплаты");
			double price = Math.Round((double)subscription["ms_price"] * (double)currency["mcr_coef"] * (double)payType["mps_coef"], 1);

			JObject order = new JObject
			{
				["login"] = job.Login,
				["date"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
				["paysystem"] = payType["mps_name"],
				["mi_id"] = itemId,
				["ms_id"] = subscriptionId,
				["price"] = price,
				["currency"] = currency["mcr_shortname"],
				["status"] = "unpaid"
			};
			Store.Change(d =>
			{
				order["id"] = d.paymentOrders.Count + 1;
				d.paymentOrders.Add(order);
			});

			if ((string)payType["mps_name"] == "Google")
			{
				return new JObject
				{
					["transactionId"] = "order-" + order["id"],
					["productId"] = subscription["ms_sided_id"],
					["packageName"] = "",
					["token"] = ""
				}.ToString(Newtonsoft.Json.Formatting.None);
			}
			return "http://localhost/pay?order=" + order["id"] + "&item=" + itemId + "&subscription=" + subscriptionId
				+ "&amount=" + price.ToString("0.0", CultureInfo.InvariantCulture) + "&currency=" + currency["mcr_shortname"];
		}

		// {transactionId, productId, packageName, token}: a Google Play purchase to confirm. The stand-in reaches no Google Play to verify
		// the token, so the order stays unpaid and no licence is granted.
		public string setGoogleToken(Job job)
		{
			JObject q = job.Data;
			Console.WriteLine("payments: Google token for " + q["transactionId"] + " of " + job.Login + " not verified: no Google Play here");
			throw new JobError("Платёж не подтверждён");
		}
	}
}
