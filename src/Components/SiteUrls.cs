using System;
using System.Configuration;

namespace Valbeto.Evolution.Components
{
	public static class SiteUrls
	{
		/// <summary>
		/// The Guid in the SiteInstanceId application setting; a missing or bad setting throws.
		/// </summary>
		public static Guid SiteInstanceId
		{
			get { return Guid.Parse(ConfigurationManager.AppSettings["SiteInstanceId"]); }
		}
	}
}
