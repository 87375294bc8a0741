using System;
using System.ServiceProcess;

namespace Valbeto.Jobs.Server
{
	public static class Program
	{
		/// <summary>
		/// Runs in the console when the session is interactive or the first argument is "console"
		/// (Mono never reports an interactive session), else as a service.
		/// </summary>
		public static void Main(string[] args)
		{
			if (Environment.UserInteractive || (args.Length > 0 && args[0] == "console"))
			{
				JobsConsole.RunAsConsoleApp();
			}
			else
			{
				ServiceBase.Run(new JobsService());
			}
		}
	}
}
