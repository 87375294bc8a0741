/*
 * Publishes ApplicationStarting, with its sender, on the process-wide worker event bus.
 */
namespace Valbeto.Evolution.Components
{
	public static class ApplicationLifecycleEvents
	{
		public static void OnApplicationStarting(object sender)
		{
			EvolutionRuntime.WorkerComponents.EventBus.Publish("ApplicationStarting", sender);
		}
	}
}
