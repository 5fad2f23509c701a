// The NodeJS agent's admin rules: kept in the store, read by anyone, changed by a ROOT or DEVELOPER user.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public partial class NodeJSAgent : Agent
	{
		// {} or {"id":N} -> {"response":[DC_AdminDataItem]}: every rule, or the one with that id.
		public string getRules(Job job)
		{
			int? id = (int?)job.Data["id"];
			return Response(Store.Read(d => new JArray(d.rules.Where(r => id == null || (int)r["id"] == id).Select(r => r.DeepClone()))));
		}

		// {"rules":[DC_AdminDataItem with "changed","working"]}: each rule replaces the stored one of its id;
		// a new rule (id 0 or below, as the admin page numbers them) gets the next free id. Answers the ids stored.
		public string setRules(Job job)
		{
			if (!job.Session.Roles.Contains("ROOT") && !job.Session.Roles.Contains("DEVELOPER"))
				throw new JobError("Правила меняет только администратор");
			JArray rules = job.Data["rules"] as JArray ?? new JArray();
			JArray ids = new JArray();
			Store.Change(d =>
			{
				foreach (JObject rule in rules.OfType<JObject>())
				{
					JObject r = (JObject)rule.DeepClone();
					r.Remove("changed");
					r.Remove("working");
					int id = (int?)r["id"] ?? 0;
					int i = d.rules.FindIndex(x => (int)x["id"] == id);
					if (id <= 0 || i < 0)
					{
						r["id"] = id = id > 0 ? id : d.rules.Select(x => (int)x["id"]).DefaultIfEmpty(0).Max() + 1;
						d.rules.Add(r);
					}
					else
						d.rules[i] = r;
					ids.Add(id);
				}
			});
			return Response(ids);
		}
	}
}
