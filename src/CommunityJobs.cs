/*
 * StartJobs runs the jobs server startup on a new background thread and returns at once with a
 * JobsProcess holding that thread. The thread raises application-starting and system-started
 * events, builds a scheduling model from configuration, starts the jobs engine, and registers Stop
 * on the cancellation token. Any startup failure other than configuration ends the process with
 * exit code 1.
 */
using System;
using System.ServiceProcess;
using System.Threading;
using Valbeto.Evolution.ScheduledJobs;
using Valbeto.Evolution.ScheduledJobs.Jobs;
using Valbeto.Evolution.Extensibility.Version1;
using Valbeto.Jobs.Server.SystemEvents;
using Valbeto.Evolution.Components;

namespace Valbeto.Jobs.Server
{
	public partial class CommunityJobs
	{
		public static JobsProcess StartJobs(
			CancellationToken cancellationToken
			)
		{
			Thread manageJobsThread = new Thread(new ThreadStart(delegate ()
			{
				try
				{
					Valbeto.Evolution.Components.EvolutionRuntime.SetEntryThread();
					ApplicationLifecycleEvents.OnApplicationStarting(null);
				}
				catch (Exception ex)
				{
					Valbeto.Evolution.Components.EvolutionRuntime.SetEntryThread();
					Valbeto.Evolution.Components.EvolutionRuntime.RunFatalApplication("Community scheduled jobs failed to start on this server.", ex);
					Environment.Exit(1);
				}

				try
				{
					SystemEvents.SystemEvents.FireSystemStarted();
				}
				catch (Exception ex)
				{
					Valbeto.Evolution.Components.EvolutionRuntime.SetEntryThread();
					Valbeto.Evolution.Components.EvolutionRuntime.RunFatalApplication("The community application failed to correctly process its system started events.", ex);
					SystemEvents.SystemEvents.FireSystemStarted_Completed();
					Environment.Exit(1);
				}
				finally
				{
					// Raised in finally, so the completion event fires whether or not the started
					// events succeed.
					SystemEvents.SystemEvents.FireSystemStarted_Completed();
				}

				SchedulingModel schedulingModel = null;
				try
				{
					var siteInstanceId = SiteUrls.SiteInstanceId;
					schedulingModel = new SchedulingModel(siteInstanceId);
					schedulingModel.ApplicationCfg = AppCfg;
					schedulingModel.EventBus = Valbeto.Evolution.Components.EvolutionRuntime.WorkerComponents.EventBus;
					JobServerConfiguration = schedulingModel.JobServerConfiguration = GetConfigSectionEntries();
				}
				catch (Exception ex)
				{
					// A configuration failure is written to standard error and the jobs engine is
					// started with a null model.
					Console.Error.WriteLine(ex);
					schedulingModel = null;
				}

				try
				{
					PublicApi.Jobs.Start(schedulingModel);

					// Registered only after Start succeeds. If the token is already cancelled,
					// Register invokes Stop immediately on this thread.
					cancellationToken.Register(Stop);
				}
				catch (Exception ex)
				{
					Valbeto.Evolution.Components.EvolutionRuntime.RunFatalApplication("Community automation jobs failed to start on this server.", ex);
					Environment.Exit(1);
				}
			}));
			// A background thread does not keep the process alive once the foreground threads end.
			manageJobsThread.IsBackground = true;
			manageJobsThread.Name = "Valbeto Jobs Server";
			manageJobsThread.Start();

			JobsProcess process = new JobsProcess();
			process.JobsThread = manageJobsThread;
			return process;
		}

		private static void Stop()
		{
			try
			{
				// Each shutdown step has its own try, so a failure while stopping the jobs still
				// lets the shutdown handlers run.
				PublicApi.Jobs.Stop();
			}
			catch { }
			try
			{
				Valbeto.Evolution.Components.EvolutionRuntime.RunApplicationShutdownHandlers();
			}
			catch { }
		}
	}
}
