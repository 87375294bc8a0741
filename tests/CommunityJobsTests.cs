/*
 * Runs the jobs engine in process: one test starts jobs through CommunityJobs and checks the event
 * order, the model each job gets and that cancelling stops the runs; the other checks that a
 * throwing job keeps its timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using Valbeto.Evolution.Components;
using Valbeto.Evolution.Extensibility.Version1;
using Valbeto.Evolution.ScheduledJobs;
using Xunit;

namespace Valbeto.Jobs.Server.Tests
{
	/// <summary>
	/// The engine and the worker bus are one per process, so these tests run one after another.
	/// </summary>
	public class CommunityJobsTests
	{
		private static void WaitFor(Func<bool> condition)
		{
			// Polls up to 100 times every 100 ms, about ten seconds, then asserts once more so an
			// unmet condition fails the test.
			for (int i = 0; i < 100 && !condition(); i++)
			{
				Thread.Sleep(100);
			}
			Assert.True(condition());
		}

		[Fact]
		public void StartJobsRaisesTheLifecycleEventsAndRunsTheJobsUntilCancelled()
		{
			var events = new List<string>();
			foreach (var name in new[] { "ApplicationStarting", "SystemStarted", "SystemStarted_Completed", "ApplicationShutdown" })
			{
				// Subscribed before starting so the whole event order is captured; the lock covers
				// handlers that run on other threads.
				EvolutionRuntime.WorkerComponents.EventBus.Subscribe(name, data => { lock (events) events.Add(name); });
			}
			var cancellation = new CancellationTokenSource();

			CommunityJobs.StartJobs(cancellation.Token);
			WaitFor(() => CountingJob.Runs >= 2);
			cancellation.Cancel();
			// Lets any run already in progress at cancel finish, then checks that no new run
			// starts in the next 300 ms.
			Thread.Sleep(300);
			int runs = CountingJob.Runs;
			Thread.Sleep(300);

			Assert.Equal(runs, CountingJob.Runs);
			Assert.Equal(new[] { "ApplicationStarting", "SystemStarted", "SystemStarted_Completed", "ApplicationShutdown" }, events);
			var model = CountingJob.LastModel;
			Assert.Equal(Guid.Parse("9b2e4d61-0c3a-4f8e-a5d7-1e6b3c9f0a24"), model.SiteInstanceId);
			Assert.Equal("9b2e4d61-0c3a-4f8e-a5d7-1e6b3c9f0a24", model.ApplicationCfg["SiteInstanceId"]);
			Assert.Same(EvolutionRuntime.WorkerComponents.EventBus, model.EventBus);
		}

		[Fact]
		public void AJobThatThrowsKeepsItsSchedule()
		{
			var model = new SchedulingModel(Guid.NewGuid());
			// An interval of 00:00:00.05 is 50 ms, so three runs take about 150 ms even though
			// each one throws.
			model.JobServerConfiguration = new NameValueCollection { { typeof(ThrowingJob).AssemblyQualifiedName, "00:00:00.05" } };

			PublicApi.Jobs.Start(model);
			try
			{
				WaitFor(() => ThrowingJob.Runs >= 3);
			}
			finally
			{
				PublicApi.Jobs.Stop();
			}
		}
	}
}
