using System.Collections.Specialized;
using System.Configuration;

namespace Valbeto.Jobs.Server
{
	public partial class CommunityJobs
	{
		public static NameValueCollection AppCfg
		{
			get { return ConfigurationManager.AppSettings; }
		}

		public static NameValueCollection JobServerConfiguration { get; private set; }

		/// <summary>
		/// The "jobs" section: each key names a job type, each value the interval it runs at.
		/// </summary>
		private static NameValueCollection GetConfigSectionEntries()
		{
			return (NameValueCollection)ConfigurationManager.GetSection("jobs");
		}
	}
}
