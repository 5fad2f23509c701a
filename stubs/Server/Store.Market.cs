// The store's market part: the payment orders the app asked for (none is ever paid: the stand-in confirms no payment).
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public partial class StoreData
	{
		// {id, login, date, paysystem, mi_id, ms_id, price, currency, status}
		public List<JObject> paymentOrders = new List<JObject>();
	}
}
