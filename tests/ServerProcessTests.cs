/*
 * Starts the server as a separate process in a fresh temporary folder with a generated .config,
 * reads its output line by line and sends SIGTERM after the job's first line, then checks exit
 * code and output for a console start, a mono-service start and a start without SiteInstanceId.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Valbeto.Jobs.Server.Tests
{
	/// <summary>
	/// The server started as a process from a folder of its own, with a .config naming ConsoleJob.
	/// </summary>
	public class ServerProcessTests
	{
		private const string SiteInstanceId = "<add key=\"SiteInstanceId\" value=\"9b2e4d61-0c3a-4f8e-a5d7-1e6b3c9f0a24\" />";

		[DllImport("libc")]
		private static extern int kill(int pid, int signal);

		/// <summary>
		/// Runs the server to its end, sending it SIGTERM after its job's first line; one that still
		/// runs after a minute is killed.
		/// </summary>
		private static (int ExitCode, string Output) Run(string appSettings, string fileName, string arguments)
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			foreach (var file in new[] { "Valbeto.Jobs.Server.exe", "libKernel32.so", "Valbeto.Jobs.Server.Tests.dll" })
			{
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(folder, file));
			}
			// The jobs section is declared with NameValueSectionHandler so GetSection("jobs")
			// yields a NameValueCollection; ConsoleJob runs every 200 ms.
			File.WriteAllText(Path.Combine(folder, "Valbeto.Jobs.Server.exe.config"), "<configuration><configSections><section name=\"jobs\" type=\"System.Configuration.NameValueSectionHandler\" /></configSections><appSettings>" + appSettings
				+ "</appSettings><jobs><add key=\"Valbeto.Jobs.Server.Tests.ConsoleJob, Valbeto.Jobs.Server.Tests\" value=\"00:00:00.2\" /></jobs></configuration>");
			var process = Process.Start(new ProcessStartInfo(fileName, arguments.Replace("{folder}", folder)) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
			// Standard error is read asynchronously so a full error pipe cannot block the process
			// while standard output is read.
			var error = process.StandardError.ReadToEndAsync();
			// After 60 seconds the process is killed, which also ends the read loop.
			Task.Delay(60000).ContinueWith(delay => process.Kill());
			var output = new StringBuilder();
			string line;
			while ((line = process.StandardOutput.ReadLine()) != null)
			{
				// Only the first "ConsoleJob ran" line triggers the signal; later ones are only
				// recorded.
				if (line == "ConsoleJob ran" && !output.ToString().Contains(line))
				{
					// Signal 15 is SIGTERM.
					kill(process.Id, 15);
				}
				output.AppendLine(line);
			}
			process.WaitForExit();
			Directory.Delete(folder, true);
			return (process.ExitCode, output + error.Result);
		}

		[Fact]
		public void TheConsoleStartShutsDownOnSigterm()
		{
			var run = Run(SiteInstanceId, "mono", "{folder}/Valbeto.Jobs.Server.exe console");

			Assert.Equal(0, run.ExitCode);
			Assert.Contains("ApplicationShutdown", run.Output);
		}

		[Fact]
		public void TheServiceStopsItsJobsOnSigterm()
		{
			var run = Run(SiteInstanceId, "mono-service", "--no-daemon -l:{folder}/lock {folder}/Valbeto.Jobs.Server.exe");

			// No exit code is asserted for the service start, only that the shutdown handlers ran.
			Assert.Contains("ApplicationShutdown", run.Output);
		}

		[Fact]
		public void AStartWithoutASiteInstanceIdFails()
		{
			var run = Run("", "mono", "{folder}/Valbeto.Jobs.Server.exe console");

			// Empty appSettings leave SiteInstanceId unset, which the test expects to end in exit
			// code 1 with the startup failure message.
			Assert.Equal(1, run.ExitCode);
			Assert.Contains("Community automation jobs failed to start on this server.", run.Output);
		}
	}
}
