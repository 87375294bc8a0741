/*
 * One JobsApi engine per process, so Start and Stop share its timers.
 */
namespace Valbeto.Evolution.Extensibility.Version1
{
	public static class PublicApi
	{
		public static JobsApi Jobs { get; } = new JobsApi();
	}
}
