/*
 * Manages the lifetime of VPN connectors for the portable client. It creates a connector for a
 * connection, registers it in a locked list keyed by connection Id, and starts it on a background
 * task. It then reacts to the connector's connecting, connected, disconnected, failed and OTP
 * events. Each status change is rebuilt into VpnConnectionStatusArgs and pushed through the WPF
 * dispatcher into the connection store, persisting credentials, context and last-connection
 * settings on the way. When DNS leak prevention is enabled, Windows Filtering Platform block
 * filters are added per connected connector and removed when connectors go away. Failed
 * connections may be retried automatically, subject to the connection's reconnect and exclusion
 * rules.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Portable.Data;
using Solvelia.SSLVPN.Core.Portable.Handler;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Core.Utilities;
using Solvelia.SSLVPN.Worker.Mappers;
using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Enumerations.Connection;
using Solvelia.SSLVPN.Extensions;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using Solvelia.SSLVPN.Utilities;
using Solvelia.SSLVPN.Workaround;
using Solvelia.SSLVPN.Win32.WFP;

namespace Solvelia.SSLVPN.Core.Portable.Services
{
	/// <summary>
	/// Is handling connections, creating and destroying connection instances
	/// </summary>
	internal class PortableConnectorService : PortableConnectionHandlerBase, IPortableConnectorService, IHostedService
	{
		private readonly IClientLogger _clientLogger;
		/// <summary>
		/// Obtained from FwpmFactory and may be null. Every use goes through the null-conditional
		/// operator, so without a service the filter steps do nothing.
		/// </summary>
		private readonly IFwpmService? _fwpmService;
		private readonly IConnectionStore _connectionStore;
		private readonly IAppSettingsHandler _appSettingsHandler;
		/// <summary>
		/// Holds one connector per connection Id. Additions and removals happen under _lock, while
		/// lookups such as FindConnectorById and FindFreeConnector read the list without the lock.
		/// </summary>
		private readonly List<IConnector> _connectorList;
		private readonly object _lock;

		public PortableConnectorService(IClientLogger clientLogger, IDbConnectionsService dbConnectionsService, IPortableStore portableStore, IConnectionStore connectionStore, IAppSettingsHandler appSettingsHandler) : base(portableStore, dbConnectionsService)
		{
			_clientLogger = clientLogger;
			_fwpmService = FwpmFactory.Create(clientLogger);
			_connectionStore = connectionStore;
			_appSettingsHandler = appSettingsHandler;

			_connectorList = [];
			_lock = new();
		}

		private List<IConnector> ConnectorList => _connectorList;

		private bool PreventDnsLeaks => _appSettingsHandler.SystemSettings.PreventDnsLeaks;

		[Conditional("DEBUG")]
		private async void DeleteLib(string path)
		{
			try
			{
				if (string.IsNullOrEmpty(path))
				{
					return; // nothing to clean up
				}

				File.Delete(path);
			}
			catch (Exception ex)
			{
				await _clientLogger.LogError("Could not delete ovpn lib, exception: '" + ex.Message + "'");
			}
		}

		private static async Task DispatcherInvokeAsync(Action action) => await Application.Current.Dispatcher.InvokeAsync(action);

		#region connection related methods

		/// <summary>
		/// Called after an authentication failure. It clears the user name and password flags and
		/// values, turns off auto-reconnect and connect-on-startup, and persists the connection.
		/// Errors are logged, not thrown.
		/// </summary>
		private async ValueTask EmptyAndUpdateUserCredentials(ConnectionObject connectionObject)
		{
			try
			{
				connectionObject.Connection.HasUserPass = false;
				connectionObject.Connection.HasUserName = false;
				connectionObject.Connection.UserName?.Clear();
				connectionObject.Connection.UserPass?.Clear();
				connectionObject.Connection.AutoReconnect = false;
				connectionObject.Connection.ConnectOnStartup = false;

				await UpdateConnectionToDbAsync(connectionObject.Connection);
			}
			catch (Exception ex)
			{
				await _clientLogger.LogError($"Failed delete user credentials for '{connectionObject.Connection.Name}', exception: '{ex.Message}'");
			}
		}

		private async ValueTask UpdateConnectionContextAsync(ConnectionObject connectionObject)
		{
			// System connections are never written back to the database.
			if (connectionObject.Connection.IsSystemConnection)
			{
				return;
			}

			try
			{
				await UpdateConnectionToDbAsync(connectionObject.Connection);
			}
			catch (Exception ex)
			{
				await _clientLogger.LogError("Failed update connection context, exception: '" + ex.Message + "'");
			}
		}

		private async ValueTask UpdateLastConnectionAsync(VpnConnectionStatusArgs args)
		{
			try
			{
				// Only a Connected status is remembered as the last connection; any failure while
				// saving settings is swallowed.
				if (args.Status == ConnectionStatus.Connected)
				{
					_appSettingsHandler.Settings.LastConnection = args.Id;
					await _appSettingsHandler.SetAppSettingsAsync(_appSettingsHandler.Settings);
				}
			}
			catch (Exception)
			{
			}
		}

		#region connection status changed methods

		private async Task InvokeStatusChangedAsync(VpnConnectionStatusArgs args)
		{
			// An Id with no matching connection in the store throws here.
			// InvokeConnectionStatusChangedAsync catches and logs it, so the status update is
			// dropped.
			var connectionObject = _connectionStore.Connections.FirstOrDefault(item => item.Connection.Id.Equals(args.Id, StringComparison.Ordinal)) ?? throw new ArgumentNullException("ConnectionObject");
			connectionObject.Connection.Status = args.Status;
			connectionObject.Connection.Context = args.Context;
			connectionObject.LastMessage = args.Context.LastErrorText;

			// Credentials are cleared before the store is notified, so the store already receives
			// the emptied connection.
			if (args.Status == ConnectionStatus.AuthFailed)
			{
				await EmptyAndUpdateUserCredentials(connectionObject);
			}

			// The context is persisted only when the connector marked the status as changed.
			if (args.Context.StatusChanged)
			{
				await UpdateConnectionContextAsync(connectionObject);
			}

			await _connectionStore.UpdateConnectionStatusAsync(args, connectionObject);

			await UpdateLastConnectionAsync(args);
		}

		/// <summary>
		/// Wraps the status pipeline so no exception escapes the dispatcher callback.
		/// </summary>
		private async Task InvokeConnectionStatusChangedAsync(VpnConnectionStatusArgs args)
		{
			try
			{
				await InvokeStatusChangedAsync(args);
			}
			catch (Exception ex)
			{
				await _clientLogger.LogError("Failed updated connection status, exception: '" + ex.Message + "'");
			}
		}

		#endregion connection status changed methods

		#endregion connection related methods

		#region connector handling

		/// <summary>
		/// Under the lock, reports true only when a connector for this Id exists and is Connecting
		/// or Connected. A registered connector in any other state does not block a new attempt.
		/// </summary>
		private ValueTask<bool> ConnectionProgressingAsync(string connectionId)
		{
			lock (_lock)
			{
				if (_connectorList.Count == 0)
				{
					return ValueTask.FromResult(false);
				}

				foreach (var connector in _connectorList)
				{
					if (connector.Connection.Id.Equals(connectionId, StringComparison.Ordinal))
					{
						if (connector.Connection.Status == ConnectionStatus.Connecting || connector.Connection.Status == ConnectionStatus.Connected)
						{
							return ValueTask.FromResult(true);
						}
					}
				}
				return ValueTask.FromResult(false);
			}
		}

		/// <summary>
		/// Find a saved connector by a given Connection-ID or null
		/// </summary>
		/// <param name="connectionId"></param>
		/// <returns>maybe IConnector</returns>
		private IConnector? FindConnectorById(string connectionId)
		{
			try
			{
				// A failure during the search is logged as a warning and yields null, which
				// callers treat like a missing connector.
				return ConnectorList.FirstOrDefault(connector => connector.Connection.Id.Equals(connectionId, StringComparison.Ordinal));
			}
			catch (Exception ex)
			{
				_clientLogger.LogWarning("Failed find connector by conenction id, exception: '" + ex.Message + "'", connectionId);
				return null;
			}
		}

		internal void RemoveFromConnectorList(IConnector? connector)
		{
			lock (_lock)
			{
				if (connector == null || _connectorList.Count <= 0) return;

				// Matches by connection Id rather than by reference, so the first connector
				// registered for the same connection is removed even if it is a different
				// instance.
				int index = _connectorList.FindIndex(savedConnector => savedConnector.Connection.Id.Equals(connector?.Connection.Id, StringComparison.Ordinal));
				if (index != -1)
				{
					_connectorList.RemoveAt(index);
				}
			}
		}

		private async ValueTask InitFwpm(IConnector connector)
		{
			if (!PreventDnsLeaks)
				return;

			try
			{
				// The filter engine is set up lazily on the first connection that needs it,
				// installing the base block filters once before per-connector filters are added.
				if (_fwpmService?.EngineIsActive == false)
				{

                    _fwpmService?.Initialize();
                    _fwpmService?.InitializeBlockFilters();
				}

                // The filter is keyed by the connector's LuidValue so RemoveFwpm can later remove
                // it individually.
                _fwpmService?.AddBlockFilter(connector.VpnInfo.LuidValue);
            }
            catch (Exception ex)
			{
				await _clientLogger.LogError("Failed adding add fwpm filter, exception: '" + ex.Message + "'");
			}
		}

		private async ValueTask RemoveFwpm(IConnector connector)
		{
			if (_fwpmService?.EngineIsActive == false)
			{
				return;
			}

			try
			{
				// Callers run this before CleanConnector, so the connector being removed is still
				// in the list. A count of one or less means it is the last, and all block filters
				// are dropped instead of just its own.
				if (ConnectorList.Count <= 1)
				{
					_fwpmService?.RemoveAllBlockFilters();
					return;
				}
				else
				{
                    _fwpmService?.RemoveBlockFilter(connector.VpnInfo.LuidValue);
                }
			}
			catch (Exception ex)
			{
				await _clientLogger.LogError("Couln't remove fwpm filter, exception: '" + ex.Message + "'");
			}
		}

		/// <summary>
		/// Passed to the connector factory as the logging callback; each LoggingArgs is mapped to a
		/// log entry and written asynchronously.
		/// </summary>
		private async void LogDataAdded(LoggingArgs args) => await _clientLogger.LogAsync(LogMapper.Map(args));

		private void CleanConnector(IConnector connector)
		{
			var connectorLibPath = connector.LibPath;
			// Events are detached first so the connector being disposed can no longer call back
			// into this service.
			UnregisterConnectorEvents(connector);

			try
			{
				RemoveFromConnectorList(connector);
			}
			catch (Exception ex)
			{
				_clientLogger.LogError("Failed remove connector from list, exception: " + ex.Message);
			}
			finally
			{
				// Disposal runs even if removal from the list fails.
				connector.Dispose();
			}
		}

		#endregion connector handling

		#region invoke portable connection statuses

		/// <summary>
		/// Caused by exceptions
		/// </summary>
		/// <param name="connectionId"></param>
		private async ValueTask InvokeDisconnectedStatusAsync(string connectionId)
		{
			// Builds a Disconnected status with default VpnInfo and an empty context, for cases
			// where no live connector can report its own state.
			var eventArgs = new VpnConnectionStatusArgs()
			{
				Id = connectionId,
				VpnInfo = default,
				Status = ConnectionStatus.Disconnected,
				Context = new ConnectionContext()
			};

			// The async lambda is converted to an Action, so the dispatcher call completes once
			// the lambda first yields rather than when the status pipeline has finished.
			await DispatcherInvokeAsync(async () => await InvokeConnectionStatusChangedAsync(eventArgs));
		}

		/// <summary>
		/// Caused when user aktive connection and table is currently connecting
		/// </summary>
		/// <param name="connectionId"></param>
		private async ValueTask InvokeProgressingStatusAsync(string connectionId)
		{
			IConnector? connector = FindConnectorById(connectionId);
			if (connector == null)
			{
				// Without a registered connector there is no current state to report, so
				// Disconnected is sent.
				await InvokeDisconnectedStatusAsync(connectionId);
				return;
			}

			// Re-publishes the existing connector's current status and context so the UI reflects
			// the attempt already underway.
			var eventArgs = new VpnConnectionStatusArgs()
			{
				Id = connectionId,
				VpnInfo = connector.VpnInfo,
				Status = connector.Connection.Status,
				Context = connector.Connection.Context
			};

			await DispatcherInvokeAsync(async () => await InvokeConnectionStatusChangedAsync(eventArgs));
		}

		#endregion invoke portable connection statuses

		#region auto-connect and connection status changed

		private async Task InvokeConnectionStatusChanged(IConnector connector, Connection connection)
		{
			// A fresh context is built for every event, stamping the change time in Unix seconds
			// and deriving the error text from the connector's last error message.
			connection.Context = new ConnectionContext()
			{
                StatusChanged = connection.GetContextStatusChanged(),
                LastConnect = connection.GetLastConnectValue(),
                LastStatusChange = DateTimeOffset.Now.ToUnixTimeSeconds(),
                LastErrorText = connection.GetLastErrorText(connector.LastErrorMessage.ToString())
            };

			// invoke
			var eventArgs = new VpnConnectionStatusArgs()
			{
				Id = connection.Id,
				VpnInfo = connector.VpnInfo,
				Status = connection.Status,
				Context = connection.Context
			};

			await DispatcherInvokeAsync(async () => await InvokeConnectionStatusChangedAsync(eventArgs));
		}

		private async Task AutoConnectAsync(Connection connection)
		{
			// AuthFailed and Disconnected statuses end the retry here; the exclusion and
			// AutoReconnect checks below match the public overload.
			if (connection.Status.Equals(ConnectionStatus.AuthFailed) || connection.Status.Equals(ConnectionStatus.Disconnected))
			{
				return;
			}

			if (connection.ContainsExcludedSSID() || IpAdressValidator.ContainsExcludedIP(connection))
			{
				return;
			}

			// check if user doesn't want to auto reconnect
			if (!connection.AutoReconnect)
			{
				return;
			}

			// A new connector is requested for the lowest free slot, or -1 when none is free. A
			// null result from the factory raises ArgumentException, which SafeAutoConnectAsync
			// logs.
			int connectorNum = FindFreeConnector();
			var conn = CreateConnector(connectorNum, connection);
			await ConnectTask(conn, connection);
		}

		private async Task SafeAutoConnectAsync(Connection connection)
		{
			try
			{
				await AutoConnectAsync(connection);
			}
			catch (Exception ex)
			{
				await _clientLogger.LogError($"Exception occured while auto connecting '{connection.Name}', exception: '{ex.Message}'");
			}
		}

		#endregion auto-connect and connection status changed

		#region connector events

		private async void OnConnectorConnecting(IConnector connector, Connection connection) => await InvokeConnectionStatusChanged(connector, connection);

		/// <summary>
		/// The Connected status is published before the DNS block filter is added for the
		/// connector.
		/// </summary>
		private async void OnConnectorConnected(IConnector connector, Connection connection)
		{
			await InvokeConnectionStatusChanged(connector, connection);
			await InitFwpm(connector);
		}

		private async void OnConnectorDisconnected(IConnector connector, Connection connection)
		{
			// The filter is removed while the connector is still in the list, which RemoveFwpm
			// relies on to detect the last connection.
			await RemoveFwpm(connector);
			CleanConnector(connector);
			await InvokeConnectionStatusChanged(connector, connection);
		}

		private async void OnConnectorFailed(IConnector connector, Connection connection)
		{

			// On authentication failure the connector is cleaned and the status published without
			// touching filters or retrying.
			if (connection.Status == ConnectionStatus.AuthFailed)
			{
				CleanConnector(connector);
				await InvokeConnectionStatusChanged(connector, connection);
				return;
			}

			await RemoveFwpm(connector);
			CleanConnector(connector);

			// if no auto reconnect will be tried we need to invoke at this point the disconnected state
			if (!connection.AutoReconnect || connection.ContainsExcludedSSID() || IpAdressValidator.ContainsExcludedIP(connection) || FindFreeConnector() == -1)
			{
				await InvokeConnectionStatusChanged(connector, connection);
			}

			await SafeAutoConnectAsync(connection);
		}

		private void OnOTPChallange(Connection connection)
		{
			// OTP challenges are handed to the connection store with default VpnInfo and the
			// connection's current status and context.
			var eventArgs = new VpnConnectionStatusArgs()
			{
				Id = connection.Id,
				VpnInfo = default,
				Status = connection.Status,
				Context = connection.Context
			};

			_connectionStore.StartOTPChallenge(eventArgs);
		}

		private void RegisterConnectorEvents(IConnector connector)
		{
			connector.ConnectionConnectedEvent += OnConnectorConnected;
			connector.ConnectionConnectingEvent += OnConnectorConnecting;
			connector.ConnectionDisconnectedEvent += OnConnectorDisconnected;
			connector.ConnectionFailedEvent += OnConnectorFailed;
			connector.OTPChallange += OnOTPChallange;
		}

		private void UnregisterConnectorEvents(IConnector connector)
		{
			connector.ConnectionConnectedEvent -= OnConnectorConnected;
			connector.ConnectionConnectingEvent -= OnConnectorConnecting;
			connector.ConnectionDisconnectedEvent -= OnConnectorDisconnected;
			connector.ConnectionFailedEvent -= OnConnectorFailed;
			connector.OTPChallange -= OnOTPChallange;
		}

		#endregion connector events

		#region run and connect vpn connection

		private async Task RunConnectorAsync(Connection connection, IConnector connector)
		{
			// If Initialize fails, the connector is never registered and a Failed status is
			// published for the connection.
			if (connector.Initialize())
			{
				bool duplicate;
				// The existence check and the Add share one lock, so two concurrent attempts for
				// the same Id cannot both register a connector.
				lock (_lock)
				{
					duplicate = _connectorList.Exists(savedConnector => savedConnector.Connection.Id.Equals(connection.Id, StringComparison.Ordinal));
					if (!duplicate)
					{
						_connectorList.Add(connector);
					}
				}

				if (duplicate)
				{
					// The losing duplicate is disposed without ever connecting, and the status of
					// the connector already registered is re-published.
					connector.Dispose();
					await InvokeProgressingStatusAsync(connection.Id);
					return;
				}

				// Events are attached before Connect so no status from the connection attempt is
				// missed.
				RegisterConnectorEvents(connector);
				connector.Connect();
			}
			else
			{
				await _clientLogger.LogError("Couldn't establish connection for '" + connection.Name + "'");
				connection.Status = ConnectionStatus.Failed;
				await InvokeConnectionStatusChanged(connector, connection);
			}
		}

		/// <summary>
		/// Fire-and-forget: the connection runs on the thread pool and is not awaited, so
		/// ConnectAsync returns before the VPN is up.
		/// </summary>
		private void RunConnectorTask(Connection connection, IConnector connector) => Task.Run(async () => await RunConnectorAsync(connection, connector));

		private async Task ConnectTask(IConnector connector, Connection connection)
		{
			// A connection already Connecting or Connected is not started again; its current
			// status is re-published instead.
			if (await ConnectionProgressingAsync(connection.Id))
			{
				await _clientLogger.LogInfo("Connection is in progress '" + connection.Name + "'");
				await InvokeProgressingStatusAsync(connection.Id);
				return;
			}

			await _clientLogger.LogInfo("Establishing connection for '" + connection.Name + "'");
			RunConnectorTask(connection, connector);
		}

		#endregion run and connect vpn connection

		#region disconnect all active connections

		/// <summary>
		/// Closes all active vpn connections
		/// </summary>
		/// <returns></returns>
		private async Task CloseActiveConnectionsAsync()
		{
			try
			{
				if (ConnectorList.Count == 0)
				{
					return;
				}

				await _clientLogger.LogInfo("Closing all active vpn connection");

				// An exception stops the loop and is logged, so connectors after the failing one
				// are not closed.
				foreach (var _connector in ConnectorList)
				{
					_connector.Close();
				}
			}
			catch (Exception ex)
			{
				await _clientLogger.LogError("Something went wrong while closing all connections, exception: '" + ex.Message + "'");
			}
			return;
		}

		#endregion disconnect all active connections

		#region interface implementation

		/// <summary>
		/// Searching for the lowest free number possible
		/// </summary>
		/// <returns>maybe returns a number between 0 - n(maximum connector available)</returns>
		public int FindFreeConnector()
		{
			// Each registered connector marks the index of its type in ConnectorFactory.GetTypes()
			// as taken. The lowest index from 0 to 4 that is not taken is returned, or -1 when all
			// five are used. Example: connectors of types[0] and types[2] give taken {0, 2}, so 1
			// is returned.
			List<int> taken = [];
			var types = ConnectorFactory.GetTypes();

			foreach (var connector in ConnectorList)
			{
				for (int i = 0; i < types.Length; i++)
				{
					if (connector.GetType().Equals(types[i]))
					{
						taken.Add(i);
					}
				}
			}

			for (int i = 0; i < 5; i++)
			{
				if (!taken.Contains(i))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// WireGuard connections use connector number 5 whenever a slot was found, regardless of
		/// which one. A -1 is passed through unchanged, and a null from the factory throws
		/// ArgumentException.
		/// </summary>
		public IConnector CreateConnector(int connectorNum, Connection connection) =>
		ConnectorFactory.CreateConnectorInstance(connection.ImportType == ImportTypeEnum.Wireguard && connectorNum != -1 ? 5 : connectorNum, connection, LogDataAdded, true) ?? throw new ArgumentException("Maximum connections limit was reached.");

		public async Task ConnectAsync(Connection connection, IConnector connector)
		{
			ArgumentNullException.ThrowIfNull(connector, nameof(connector));
			ArgumentNullException.ThrowIfNull(connection, nameof(connection));

			await ConnectTask(connector, connection);
		}

		public async Task AutoConnectAsync(Connection connection, IConnector connector)
		{
			ArgumentNullException.ThrowIfNull(connector, nameof(connector));
			ArgumentNullException.ThrowIfNull(connection, nameof(connection));

			// Unlike the private overload, this one uses the supplied connector and does not check
			// the connection status.
			if (connection.ContainsExcludedSSID() || IpAdressValidator.ContainsExcludedIP(connection))
			{
				return;
			}

			// check if user doesn't want to auto reconnect
			if (!connection.AutoReconnect)
			{
				return;
			}

			await ConnectTask(connector, connection);
		}

		public async Task DisconnectAsync(string connectionId)
		{
			try
			{
				var connector = FindConnectorById(connectionId);
				// A missing connector throws here and, like a failing Close, is turned into a
				// published Disconnected status by the catch.
				ArgumentNullException.ThrowIfNull(connector, nameof(connector));

				connector.Close();
			}
			catch
			{
				await InvokeDisconnectedStatusAsync(connectionId);
			}
		}

		public async Task CloseAllVpnConnectionsAsync() => await CloseActiveConnectionsAsync();

		public IConnector? GetConnector(string id) => FindConnectorById(id);

		#endregion interface implementation

		#region hosted-service impl

		/// <summary>
		/// The hosted service has no start or stop work; connections are driven only through the
		/// interface methods.
		/// </summary>
		public Task StartAsync(CancellationToken cancellationToken) => Task.CompletedTask;

		public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;

		#endregion hosted-service impl
	}
}
