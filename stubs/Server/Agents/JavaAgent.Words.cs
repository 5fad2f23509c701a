// The Java agent's word job: a text file's words stored as the user's (the statistics page's upload).
namespace ServerStub
{
	public partial class JavaAgent : Agent
	{
		// {"login","date":"yyyy-MM-dd","textutf8":"..."}: stores the text's words as the sender's, used on that date; answers how many.
		public string sendAddUserWords(Job job)
		{
			return Response(NodeJSAgent.AddWords(Store, job));
		}
	}
}
