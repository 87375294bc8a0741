/*
 * Lets the service start outside the service host, and cancels its token source when disposed.
 */
using System.Threading;

namespace Valbeto.Jobs.Server
{
	public partial class JobsService
	{
		private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();

		public void StartJobs()
		{
			OnStart(null);
		}

		protected override void Dispose(bool disposing)
		{
			_cancellation.Cancel();
			base.Dispose(disposing);
		}
	}
}
