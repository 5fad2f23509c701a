// The Dialog agent's lecture jobs: which lecture each user is playing, started and stopped by the lecture player.
using System.Collections.Generic;

namespace ServerStub
{
	public partial class Dialog : Agent
	{
		// The lecture each user plays now, by login.
		readonly Dictionary<string, string> lectures = new Dictionary<string, string>();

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
