// Stand-in of the chat server's plug-in agent: account changes of the logged-in user.
namespace ServerStub
{
	public partial class OpenfirePluginAgent : Agent
	{
		// Password recovery and change: the payload is the new password as plain text.
		public string updateUserPassword(Job job)
		{
			if (job.Input.Length == 0)
				throw new JobError("Empty password");
			Store.Change(d => Store.FindUser(d, job.Login).password = job.Input);
			return Response("OK");
		}
	}
}
