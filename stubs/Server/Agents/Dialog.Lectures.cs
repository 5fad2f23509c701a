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
			JToken item = Lectures().FirstOrDefault(i => (string)i["mi_name"] == name);
			if (item == null)
				throw new JobError("Нет лекции «" + name + "»");
			Send(job.Login, new List<JObject> { LectureCommand(item) });
			return Response(new Dictionary<string, object> { ["l_id"] = (int)item["mi_id"] });
		}

		// A chat message that asks for a lecture ("лекция <name>", the name of a lecture of the market in any case): the command that
		// sends it to the user's player, or none.
		List<JObject> LectureAsked(string text)
		{
			string lower = text.ToLowerInvariant();
			JToken item = lower.Contains("лекци") ? Lectures().FirstOrDefault(i => lower.Contains(((string)i["mi_name"]).ToLowerInvariant())) : null;
			return item == null ? new List<JObject>() : new List<JObject> { LectureCommand(item) };
		}

		static IEnumerable<JToken> Lectures()
		{
			return NodeJSAgent.Market()["categories"].Where(c => (int)c["mc_id"] == NodeJSAgent.LectureCategory).SelectMany(c => c["shop_items"]);
		}

		static JObject LectureCommand(JToken item)
		{
			return new JObject { ["command"] = "lecture", ["l_id"] = item["mi_id"], ["ls_id"] = 0 };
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
