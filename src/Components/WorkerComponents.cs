/*
 * Holds one EventBus; EvolutionRuntime keeps the process-wide instance.
 */
namespace Valbeto.Evolution.Components
{
	public class WorkerComponents
	{
		public EventBus EventBus { get; } = new EventBus();
	}
}
