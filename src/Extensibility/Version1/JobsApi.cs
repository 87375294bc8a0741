using System;
using System.Collections.Generic;
using System.Threading;
using Valbeto.Evolution.ScheduledJobs;
using Valbeto.Evolution.ScheduledJobs.Jobs;

namespace Valbeto.Evolution.Extensibility.Version1
{
	/// <summary>
	/// The jobs engine: runs each job of the model's "jobs" section with the model every time its
	/// interval passes, until Stop.
	/// </summary>
	public class JobsApi
	{
		private readonly List<Timer> _schedules = new List<Timer>();

		/// <summary>
		/// Creates each configured job once; a null model, an unknown job type or a bad interval
		/// throws before any job is scheduled.
		/// </summary>
		public void Start(SchedulingModel model)
		{
			if (model == null)
			{
				throw new ArgumentNullException(nameof(model));
			}
			var jobs = new List<KeyValuePair<IJob, TimeSpan>>();
			foreach (string typeName in model.JobServerConfiguration)
			{
				var job = (IJob)Activator.CreateInstance(Type.GetType(typeName, true));
				jobs.Add(new KeyValuePair<IJob, TimeSpan>(job, TimeSpan.Parse(model.JobServerConfiguration[typeName])));
			}
			lock (_schedules)
			{
				foreach (var job in jobs)
				{
					_schedules.Add(new Timer(state => Run(job.Key, model), null, job.Value, job.Value));
				}
			}
		}

		public void Stop()
		{
			lock (_schedules)
			{
				foreach (var schedule in _schedules)
				{
					schedule.Dispose();
				}
				_schedules.Clear();
			}
		}

		/// <summary>
		/// A run that throws is written to standard error; the job keeps its schedule.
		/// </summary>
		private static void Run(IJob job, SchedulingModel model)
		{
			try
			{
				job.Execute(model);
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine(ex);
			}
		}
	}
}
