/*
 * Passed to each job run: the site id is fixed at construction, while settings, event bus and jobs
 * section stay null until assigned.
 */
using System;
using System.Collections.Specialized;
using Valbeto.Evolution.Components;

namespace Valbeto.Evolution.ScheduledJobs
{
	public class SchedulingModel
	{
		public SchedulingModel(Guid siteInstanceId)
		{
			SiteInstanceId = siteInstanceId;
		}

		public Guid SiteInstanceId { get; }

		public NameValueCollection ApplicationCfg { get; set; }

		public EventBus EventBus { get; set; }

		public NameValueCollection JobServerConfiguration { get; set; }
	}
}
