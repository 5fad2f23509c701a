// The Dialog agent's feedback job: the answer to the assistant's "feedback" question, an image or none, kept in the store.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public partial class StoreData
	{
		// {login, date, image: base64 of the picked image's bytes, "" for none}
		public List<JObject> feedback = new List<JObject>();
	}

	public partial class Dialog : Agent
	{
		// {"image":"<base64 or empty>"} -> {"response":<the number of the user's feedback answers>}
		public string sendFeedback(Job job)
		{
			string image = (string)job.Data["image"] ?? "";
			int count = 0;
			Store.Change(d =>
			{
				d.feedback.Add(new JObject { ["login"] = job.Login, ["date"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ["image"] = image });
				count = d.feedback.FindAll(f => (string)f["login"] == job.Login).Count;
			});
			Console.WriteLine("dialog: feedback from " + job.Login + (image.Length > 0 ? " with an image of " + Convert.FromBase64String(image).Length + " bytes" : " without an image"));
			return Response(count);
		}
	}
}
