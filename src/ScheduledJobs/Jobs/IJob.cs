namespace Valbeto.Evolution.ScheduledJobs.Jobs
{
	/// <summary>
	/// A job of the site's own assemblies, named in the "jobs" section and run on its interval.
	/// </summary>
	public interface IJob
	{
		void Execute(SchedulingModel model);
	}
}
