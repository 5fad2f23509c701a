// The Dialog agent's lecture jobs: a lecture of the market started (the assistant sends it to the player), and which lecture each user is playing.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public partial class Dialog : Agent
	{
		// The lecture each user plays now, by login.
		readonly Dictionary<string, string> lectures = new Dictionary<string, string>();

		// {"name":"<market item name>"}: the assistant sends the lecture of the market's lecture category of that name to the user's
		// player (system command "lecture" with its l_id = the item's id), which then asks the licence server for its text.
		public string startLecture(Job job)
		{
			string name = (string)job.Data["name"] ?? "";
			JToken item = NodeJSAgent.Market()["categories"].Where(c => (int)c["mc_id"] == NodeJSAgent.LectureCategory)
				.SelectMany(c => c["shop_items"]).FirstOrDefault(i => (string)i["mi_name"] == name);
			if (item == null)
				throw new JobError("Нет лекции «" + name + "»");
			Send(job.Login, new List<JObject> { new JObject { ["command"] = "lecture", ["l_id"] = item["mi_id"], ["ls_id"] = 0 } });
			return Response(new Dictionary<string, object> { ["l_id"] = (int)item["mi_id"] });
		}

		// {"l_id":"<id>"} -> {"response":{"l_id":"<id>","state":"playing"}}
		public string startPlayLecture(Job job)
		{
			string id = (string)job.Data["l_id"] ?? "";
			if (id.Length == 0)
				throw new JobError("Не указана лекция");
			lock (lectures)
				lectures[job.Login] = id;
			return Response(new Dictionary<string, string> { ["l_id"] = id, ["state"] = "playing" });
		}

		// {} -> {"response":{"l_id":"<id of the stopped lecture, or empty>","state":"stopped"}}
		public string stopPlayLecture(Job job)
		{
			string id;
			lock (lectures)
			{
				if (lectures.TryGetValue(job.Login, out id))
					lectures.Remove(job.Login);
			}
			return Response(new Dictionary<string, string> { ["l_id"] = id ?? "", ["state"] = "stopped" });
		}
	}
}
