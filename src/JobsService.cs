/*
 * Service start launches the jobs with a token, and stop cancels that token, which runs the
 * registered Stop.
 */
using System.ServiceProcess;
using System.Threading;

namespace Valbeto.Jobs.Server
{
	public partial class JobsService : ServiceBase
	{
		protected override void OnStart(string[] args)
		{
			CommunityJobs.StartJobs(_cancellation.Token);
		}

		protected override void OnStop()
		{
			_cancellation.Cancel();
		}
	}
}
