using System;
using System.Threading;
using Valbeto.Evolution.ScheduledJobs;
using Valbeto.Evolution.ScheduledJobs.Jobs;

namespace Valbeto.Jobs.Server.Tests
{
	public class CountingJob : IJob
	{
		public static int Runs;
		public static SchedulingModel LastModel;

		public void Execute(SchedulingModel model)
		{
			LastModel = model;
			Interlocked.Increment(ref Runs);
		}
	}

	public class ThrowingJob : IJob
	{
		public static int Runs;

		public void Execute(SchedulingModel model)
		{
			Interlocked.Increment(ref Runs);
			throw new InvalidOperationException("ThrowingJob failed");
		}
	}

	/// <summary>
	/// Run by the server processes of the tests: forces a garbage collection, writes a line each
	/// run, and one when the application shuts down.
	/// </summary>
	public class ConsoleJob : IJob
	{
		private int _runs;

		public void Execute(SchedulingModel model)
		{
			if (Interlocked.Increment(ref _runs) == 1)
			{
				model.EventBus.Subscribe("ApplicationShutdown", data => Console.WriteLine("ApplicationShutdown"));
			}
			GC.Collect();
			GC.WaitForPendingFinalizers();
			Console.WriteLine("ConsoleJob ran");
		}
	}
}
