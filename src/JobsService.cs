using System.ServiceProcess;
using System.Threading;

namespace Valbeto.Jobs.Server
{
	public partial class JobsService : ServiceBase
	{
		protected override void OnStart(string[] args)
		{
			CommunityJobs.StartJobs(CancellationToken.None);
		}

		/// <summary>
		/// Stopping the service does not stop the jobs directly, because the start passed
		/// CancellationToken.None.
		/// </summary>
		protected override void OnStop()
		{
		}
	}
}
