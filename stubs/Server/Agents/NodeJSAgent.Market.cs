// The NodeJS agent's market jobs: the catalogue of Data/market.json and the licences the user holds.
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public partial class NodeJSAgent : Agent
	{
		// The id of the market's lecture category (the app's MarketModel.lecture_default_id).
		public const int LectureCategory = 33;

		public static readonly string MarketFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "market.json");

		// {"categories":[{mc_*, shop_items:[{mi_*, mi_subscriptions:[{ms_*, mp_*, mpt_*}]}]}], "currencies":[{mcr_*}], "pay_types":[{mps_*}]}
		public static JObject Market()
		{
			return JObject.Parse(File.ReadAllText(MarketFile));
		}

		// {} -> {"response": the catalogue}
		public string getMarketItems(Job job)
		{
			return Response(Market());
		}

		// {} -> {"response":[{dateFrom, dateTo, items:[mi_id]}]}: a licence comes only with a confirmed payment, and the stand-in
		// confirms none (its orders stay unpaid), so the user holds none.
		public string getLicenseInternals(Job job)
		{
			JArray licences = new JArray();
			Store.Read(d =>
			{
				foreach (JObject order in d.paymentOrders)
				{
					if ((string)order["login"] == job.Login && (string)order["status"] == "paid")
						licences.Add(new JObject { ["dateFrom"] = order["date"], ["dateTo"] = "", ["items"] = new JArray(order["mi_id"]) });
				}
				return 0;
			});
			return Response(licences);
		}
	}
}
