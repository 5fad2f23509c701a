// The Dialog agent's target questions: the assistant asks the user about a target in the target chat, the questions kept with the target.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public partial class Dialog : Agent
	{
		static readonly string[] TargetQuestions =
		{
			"Зачем вам цель «{0}»?",
			"Когда вы хотите достичь цели «{0}»?",
			"Что мешает цели «{0}»?"
		};

		// {"target":"..."} -> {"response":<the number of questions>}: the target's questions are set and the first is asked over XMPP.
		public string startTargetQuestions(Job job)
		{
			string target = (string)job.Data["target"] ?? "";
			JArray questions = new JArray(TargetQuestions.Select(q => new JObject { ["text"] = string.Format(q, target), ["answer"] = "", ["answerType"] = 0, ["cases"] = "" }));
			Store.Change(d =>
			{
				JToken found = NodeJSAgent.Targets(d, job.Login).FirstOrDefault(t => ((string)t["target"]).ToLowerInvariant() == target.ToLowerInvariant());
				if (found == null)
					throw new JobError("Нет цели " + target);
				found["questions"] = questions;
				found["questionIndex"] = 0;
			});
			string text = (string)questions[0]["text"];
			Send(job.Login, new List<JObject> { TextMessage(text, target, Parsed(text, null)) });
			return Response(questions.Count);
		}
	}
}
