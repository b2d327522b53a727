/*
 * Provides the portable client's startup and shutdown steps. It checks whether the database file
 * exists in the current working directory, migrates and opens the database through a freshly
 * created context, and starts or stops the network monitor. Connectivity reports from the monitor
 * are passed to the WPF dispatcher and re-raised through InternetConnectivityChanged only when
 * they differ from the last stored value. Every operation catches its exceptions and logs them
 * instead of throwing, so callers get no failure signal.
 */
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Core.Portable.DbContexts;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Logging.Loggers;
using System.Windows;

namespace Solvelia.SSLVPN.Core.Portable.Handler
{
	/// <summary>
	/// Is handling all main app functions, e.g. initialize data base
	/// </summary>
	internal class PortableAppFunktionsHandler : IPortableAppFunctionsHandler
	{
		private readonly IClientLogger _clientLogger;
		private readonly INetworkMonitor _networkMonitor;
		private readonly IPortableDbContextFactory _portableDbContextFactory;
		/// <summary>
		/// Created once per instance; after StopNetworkMonitorAsync cancels it, the same cancelled
		/// token would be passed to any later Start.
		/// </summary>
		private readonly CancellationTokenSource _cts;

		/// <summary>
		/// Holds the last value re-raised to subscribers. It starts at the enum default, so a first
		/// report equal to that default raises no event.
		/// </summary>
		private NetworkConnectivity _networkConnectivity;

		public event Action<NetworkConnectivity>? InternetConnectivityChanged;

		public PortableAppFunktionsHandler(IClientLogger clientLogger, INetworkMonitor networkMonitor, IPortableDbContextFactory portableDbContextFactory)
		{
			_clientLogger = clientLogger;
			_networkMonitor = networkMonitor;
			_cts = new CancellationTokenSource();
			_portableDbContextFactory = portableDbContextFactory;
		}

		private void OnNetworkConnectivityChanged(NetworkConnectivity networkConnectivity)
		{
			// Invoke runs synchronously on the UI thread, so the compare-and-store happens there
			// and subscribers can touch WPF objects.
			Application.Current.Dispatcher.Invoke(() =>
			{
				if (_networkConnectivity != networkConnectivity)
				{
					_networkConnectivity = networkConnectivity;
					InternetConnectivityChanged?.Invoke(networkConnectivity);
				}
			});
		}

		public bool DbFileExists()
		{
			try
			{
				return File.Exists(Path.Combine(Environment.CurrentDirectory, "SpVpnClient.db"));
			}
			catch (Exception e)
			{
				_clientLogger.LogInformation("Database doesn't exists, exception: '{ex}'", e.Message);
				return false;
			}
		}

		public async ValueTask InitializeDbAsync()
		{
			try
			{
				using var context = _portableDbContextFactory.CreateDbContext();
				await context.MigrateAsync();
				await context.OpenConnectionAsync();
			}
			catch (Exception ex)
			{
				await _clientLogger.LogError("Failed initialize portable DB, exception: '" + ex.Message + "'");
			}
		}

		public async ValueTask CloseDbAsync()
		{
			try
			{
				using var context = _portableDbContextFactory.CreateDbContext();
				await context.CloseConnectionAsync();
				context.Dispose();
			}
			catch (Exception ex)
			{
				await _clientLogger.LogError("Failed close portable DB, exception: '" + ex.Message + "'");
			}
		}

		public async Task StartNetworkMonitorAsync()
		{
			try
			{
				_networkMonitor.NetworkConnectivityChanged += OnNetworkConnectivityChanged;
				_networkMonitor.Start(_cts.Token);
			}
			catch (Exception ex)
			{
				await _clientLogger.LogError("Failed start networkmonitor, exception: '" + ex.Message + "'");
			}
		}

		public async Task StopNetworkMonitorAsync()
		{
			try
			{
				_networkMonitor.NetworkConnectivityChanged -= OnNetworkConnectivityChanged;
				_cts.Cancel();
				_networkMonitor.Dispose();
			}
			catch (Exception ex)
			{
				await _clientLogger.LogError("Failed stop networkmonitor, exception: '" + ex.Message + "'");
			}
		}
	}
}
