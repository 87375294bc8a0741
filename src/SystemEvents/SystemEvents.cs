/*
 * Publishes SystemStarted and SystemStarted_Completed on the process-wide worker bus; handlers run
 * synchronously on the calling thread.
 */
using Valbeto.Evolution.Components;

namespace Valbeto.Jobs.Server.SystemEvents
{
	public static class SystemEvents
	{
		public static void FireSystemStarted()
		{
			EvolutionRuntime.WorkerComponents.EventBus.Publish("SystemStarted", null);
		}

		public static void FireSystemStarted_Completed()
		{
			EvolutionRuntime.WorkerComponents.EventBus.Publish("SystemStarted_Completed", null);
		}
	}
}
