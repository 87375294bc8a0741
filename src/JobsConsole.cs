/*
 * Runs the jobs server as a console app. The main thread blocks on a reset event until Ctrl+C or a
 * console control signal sets it, and then disposes the service.
 */
using System;
using System.Runtime.InteropServices;

namespace Valbeto.Jobs.Server
{
	public static class JobsConsole
	{
		public delegate bool HandlerRoutine(CtrlTypes CtrlType);

		public enum CtrlTypes
		{
			CTRL_C_EVENT = 0,
			CTRL_BREAK_EVENT = 1,
			CTRL_CLOSE_EVENT = 2,
			CTRL_LOGOFF_EVENT = 5,
			CTRL_SHUTDOWN_EVENT = 6
		}

		[DllImport("Kernel32")]
		public static extern bool SetConsoleCtrlHandler(HandlerRoutine Handler, bool Add);

		/// <summary>
		/// Keeps the delegate passed to native code referenced so the garbage collector cannot
		/// collect it while Windows may still call it.
		/// </summary>
		private static HandlerRoutine _handler;

		public static void RunAsConsoleApp()
		{
		    var exitEvent = new System.Threading.ManualResetEvent(false);
		    Console.CancelKeyPress += (sender, eventArgs) => {
		        if (eventArgs.SpecialKey == ConsoleSpecialKey.ControlC)
		        {
					exitEvent.Set();
		            Console.WriteLine("Shutting Down...");
		            // Cancelling keeps the process from terminating, so the main thread can go on
		            // to Dispose.
		            eventArgs.Cancel = true;
		        }
		    };

			SetConsoleCtrlHandler(_handler = delegate (CtrlTypes ctrlType)
			{
				switch (ctrlType)
				{
					case CtrlTypes.CTRL_SHUTDOWN_EVENT:
					case CtrlTypes.CTRL_CLOSE_EVENT:
					case CtrlTypes.CTRL_BREAK_EVENT:
					case CtrlTypes.CTRL_LOGOFF_EVENT:
					case CtrlTypes.CTRL_C_EVENT:
					default:

						exitEvent.Set();

						return true;
				}
			}, true);
			JobsService console = new JobsService();
			console.StartJobs();
			exitEvent.WaitOne();
			console.Dispose();
		}
	}
}
