namespace Valbeto.Jobs.Server
{
	public partial class JobsService
	{
		public void StartJobs()
		{
			OnStart(null);
		}
	}
}
