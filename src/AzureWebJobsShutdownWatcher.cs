using System;
using System.Reflection;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Valbeto.Jobs.Server
{
	/// <summary>
	/// Cross-platform detection of when the current process is being asked to shutdown.
	/// </summary>
	/// <remarks>
	/// Currently assumes the use of .NET Core 3.1 as the host with Azure App Services.
	/// If running under .NET48, the shutdown watching does not occur.
	/// </remarks>
	public static class AzureWebJobsShutdownWatcher
	{
		/// <summary>
		/// Only one handler is kept; a later RegisterShutdownHandler call replaces it for any
		/// detection that runs afterwards.
		/// </summary>
		static Action _handler = null;
		static CancellationTokenRegistration? _shutdownRegistration;
		static object _handlerRegistrationLock = new object();

		/// <summary>
		/// True if the current environment is running under .NET Core 3.1 since the shutdown watching is 
		/// .NET Core 3.1 specific.
		/// </summary>
		public static bool IsSupported { get; } = Type.GetType("Microsoft.Extensions.Hosting.IHostApplicationLifetime, Microsoft.Extensions.Hosting.Abstractions") != null;

		/// <summary>
		/// Determine if Valbeto Jobs is running under Azure Web Jobs so that the shutdown can be wired up.
		/// </summary>
		static void DetectAzureWebJobsHost()
		{
			// The lock and the null check on _shutdownRegistration mean a registration is made at
			// most once per process, even when several callers register at the same time.
			lock (_handlerRegistrationLock)
			{
				if (_shutdownRegistration == null)
				{
					try
					{
						var hostApplicationLifetimeType = Type.GetType("Microsoft.Extensions.Hosting.IHostApplicationLifetime, Microsoft.Extensions.Hosting.Abstractions");
						if (hostApplicationLifetimeType != null)
						{
							System.Diagnostics.Debug.WriteLine("Appears to be Azure Core App");

							// The fields below are looked up by reflection on this type itself, so
							// when it declares no _context or _tokenSource field, that branch does
							// nothing.
							var currentType = typeof(AzureWebJobsShutdownWatcher);

							// detect if the current hosted environment is Azure/Aspnet Core
							var contextField = currentType.GetField("_context", BindingFlags.NonPublic | BindingFlags.GetField | BindingFlags.Static);
							if (contextField != null)
							{
								// get the hosting appcontext  (global)
								var ctx = contextField.GetValue(null);
								if (ctx != null)
								{
									// get the registered services
									var serviceProvider = ctx as IServiceProvider;
									if (serviceProvider != null)
									{
										// find the default lifetime reporting service
										var lifetime = serviceProvider.GetService(hostApplicationLifetimeType);
										if (lifetime != null)
										{
											// get the cancellation token from the registered service
											var stoppingTokenProp = hostApplicationLifetimeType.GetProperty("ApplicationStopping");
											var stoppingTokenObj = stoppingTokenProp?.GetValue(lifetime, new object[] { });
											if (stoppingTokenObj != null)
											{
												// Nothing is registered when no handler has been
												// set, so the handler has to be assigned before
												// detection runs.
												if (stoppingTokenObj is CancellationToken stoppingToken && _handler != null)
												{
													// register for the service to request a shutdown
													_shutdownRegistration = stoppingToken.Register(_handler);
												}
											}
										}
									}
								}
							}

							// try to find the current cancellation handler so we can wire the handler to the system shutdown
							// environment where we are running
							var tokenSourceField = currentType.GetField("_tokenSource", BindingFlags.NonPublic | BindingFlags.GetField | BindingFlags.Static);
							// If both the hosting lifetime and _tokenSource are found, this
							// registration overwrites the stored one, while both token
							// registrations stay active.
							if (tokenSourceField != null)
							{
								var tokenSourceObj = tokenSourceField.GetValue(null);
								if (tokenSourceObj != null)
								{
									var tokenSource = tokenSourceObj as CancellationTokenSource;
									if (tokenSource != null && _handler != null)
									{
										// wire up the handler for when the application closing
										_shutdownRegistration = tokenSource.Token.Register(_handler);
									}
								}
							}
						}
					}
					catch { }
				}
			}
		}

		public static void RegisterShutdownHandler(Action handler)
		{
			_handler = handler;
			// Detection only runs when the hosting abstractions assembly can be loaded; otherwise
			// the handler is stored but never wired.
			if (IsSupported)
			{
				DetectAzureWebJobsHost();
			}
		}
	}
}
