/*
 * A settable holder for one Thread, named JobsThread.
 */
using System.Threading;

namespace Valbeto.Jobs.Server
{
	public class JobsProcess
	{
		public Thread JobsThread { get; set; }
	}
}
