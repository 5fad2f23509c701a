// The NodeJS agent's spelling job: a word the user keeps as spelt joins the lexicon as a correct word.
namespace ServerStub
{
	public partial class NodeJSAgent : Agent
	{
		// {"words":"<word>"}: the user keeps the word; getWordCorrection takes it as correct from now on.
		public string addNewWordFromUser(Job job)
		{
			string word = ((string)job.Data["words"] ?? "").Trim().ToLowerInvariant();
			if (word.Length == 0)
				throw new JobError("No word");
			Store.Change(d => Lexicon.Entry(d, word).added = true);
			return Response("OK");
		}
	}
}
