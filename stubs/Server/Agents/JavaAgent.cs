// Stand-in of the Java agent: client releases (friend requests follow in their own issue).
namespace ServerStub
{
	public partial class JavaAgent : Agent
	{
		// {"oldRelease": "...", "newRelease": "..."}: remembers the client release of the user.
		public string updateRelease(Job job)
		{
			string release = (string)job.Data["newRelease"] ?? "";
			Store.Change(d => Store.FindUser(d, job.Login).release = release);
			return Response("OK");
		}
	}
}
