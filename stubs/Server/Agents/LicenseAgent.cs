// The licence server stand-in: it refuses every job, so the app's own licence flow takes over.
namespace ServerStub
{
	public partial class LicenseAgent : Agent
	{
		public override string Run(string method, Job job)
		{
			throw new JobError("Нет лицензии");
		}
	}
}
