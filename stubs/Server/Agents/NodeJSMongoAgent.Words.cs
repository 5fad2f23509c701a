// Stand-in of the NodeJS Mongo agent's word job: forgetting the user's stored words.
namespace ServerStub
{
	public partial class NodeJSMongoAgent : Agent
	{
		// {"user_id":0}: forgets the sender's stored words; answers how many uses were forgotten.
		public string delUserWords(Job job)
		{
			int count = Store.Read(d => UserWords.Uses(d, job.Login).Count);
			Store.Change(d => UserWords.Clear(d, job.Login));
			return Response(count);
		}
	}
}
