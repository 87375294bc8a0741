using System;
using System.Threading;

namespace Valbeto.Evolution.Components
{
	public static class EvolutionRuntime
	{
		private static Thread _entryThread;

		public static WorkerComponents WorkerComponents { get; } = new WorkerComponents();

		public static void SetEntryThread()
		{
			_entryThread = Thread.CurrentThread;
		}

		/// <summary>
		/// Writes the message, prefixed with the entry thread's name, and the exception to standard error.
		/// </summary>
		public static void RunFatalApplication(string message, Exception ex)
		{
			Console.Error.WriteLine(_entryThread?.Name + ": " + message);
			Console.Error.WriteLine(ex);
		}

		public static void RunApplicationShutdownHandlers()
		{
			WorkerComponents.EventBus.Publish("ApplicationShutdown", null);
		}
	}
}
