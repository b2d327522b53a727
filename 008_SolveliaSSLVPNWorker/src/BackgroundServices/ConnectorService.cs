using Microsoft.Extensions.Hosting;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Enumerations.Connection;
using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Extensions;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Utilities;
using Solvelia.SSLVPN.Win32.WFP;
using Solvelia.SSLVPN.Workaround;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Mappers;
using Solvelia.SSLVPN.Worker.Stores;
using Solvelia.SSLVPN.Worker.Utils;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.BackgroundServices;

/// <summary>
/// Runs the VPN connections: picks a free connector slot, starts the connector, reports its status,
/// OTP and web-auth requests to the client, and reconnects a failed connection up to
/// MAX_RECONNECT_ATTEMPTS times.
/// </summary>
[SupportedOSPlatform("Windows")]
internal class ConnectorService : IHostedService
{
    private const int MAX_RECONNECT_ATTEMPTS = 3;

    private readonly IServiceLogger _logger;
    private readonly ConnectionStore _connectionStore;
    private readonly ServiceStore _serviceStore;
    private readonly AsyncPipeHandler _asyncPipeHandler;
    private readonly ReconnectList _reconnectList;
    private readonly IFwpmService? _fwpmService;

    public ConnectorService(IServiceLogger logger, ConnectionStore connectionStore, ServiceStore serviceStore, AsyncPipeHandler asyncPipeHandler)
    {
        _logger = logger;
        _connectionStore = connectionStore;
        _serviceStore = serviceStore;
        _asyncPipeHandler = asyncPipeHandler;
        _reconnectList = new ReconnectList(MAX_RECONNECT_ATTEMPTS);
        _fwpmService = FwpmFactory.Create();
    }

    private bool PreventDnsLeaks => _serviceStore.SystemSettings.PreventDnsLeaks;

    #region status

    private async Task SendStatusAsync(IConnector? connector, Connection connection)
    {
        if (connector is not null)
        {
            connection.Context = new ConnectionContext()
            {
                StatusChanged = connection.GetContextStatusChanged(),
                LastConnect = connection.GetLastConnectValue(),
                LastStatusChange = DateTimeOffset.Now.ToUnixTimeSeconds(),
                LastErrorText = connection.GetLastErrorText(connector.LastErrorMessage.ToString())
            };
        }

        await _connectionStore.UpdateConnectionContextAsync(connection);

        var eventArgs = new VpnConnectionStatusArgs()
        {
            Id = connection.Id,
            VpnInfo = connector?.VpnInfo ?? default,
            Status = connection.Status,
            Context = connection.Context
        };

        await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_CONNECTIONSTATUS, PayloadTypes.CONNECTION_STATUS, eventArgs);
    }

    private async Task SendDisconnectedStatusAsync(string connectionId)
    {
        var eventArgs = new VpnConnectionStatusArgs()
        {
            Id = connectionId,
            VpnInfo = default,
            Status = ConnectionStatus.Disconnected,
            Context = new ConnectionContext()
        };

        await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_CONNECTIONSTATUS, PayloadTypes.CONNECTION_STATUS, eventArgs);
    }

    #endregion

    #region dns leak filters

    private async ValueTask AddBlockFilterAsync(IConnector connector)
    {
        if (!PreventDnsLeaks || _fwpmService is null)
        {
            return;
        }

        try
        {
            if (!_fwpmService.EngineIsActive)
            {
                _fwpmService.Initialize();
                _fwpmService.InitializeBlockFilters();
            }
            _fwpmService.AddBlockFilter(connector.VpnInfo.LuidValue);
        }
        catch (Exception ex)
        {
            await _logger.LogError($"Failed adding fwpm filter, exception: '{ex.Message}'");
        }
    }

    /// <summary>
    /// Runs while the connector is still listed, so the last one removes all filters.
    /// </summary>
    private async ValueTask RemoveBlockFilterAsync(IConnector connector)
    {
        if (_fwpmService is null || !_fwpmService.EngineIsActive)
        {
            return;
        }

        try
        {
            if (_connectionStore.ConnectorList.Count() <= 1)
            {
                _fwpmService.RemoveAllBlockFilters();
                return;
            }
            _fwpmService.RemoveBlockFilter(connector.VpnInfo.LuidValue);
        }
        catch (Exception ex)
        {
            await _logger.LogError($"Failed removing fwpm filter, exception: '{ex.Message}'");
        }
    }

    #endregion

    #region connector events

    private async void LogDataAdded(LoggingArgs args) => await _logger.LogAsync(LogMapper.Map(args));

    private void RegisterConnectorEvents(IConnector connector)
    {
        connector.ConnectionConnectedEvent += OnConnectorConnected;
        connector.ConnectionConnectingEvent += OnConnectorConnecting;
        connector.ConnectionDisconnectedEvent += OnConnectorDisconnected;
        connector.ConnectionFailedEvent += OnConnectorFailed;
        connector.OTPChallange += OnOTPChallange;
        connector.ExternalWebAuthenticationEvent += OnExternalWebAuthentication;
    }

    private void UnregisterConnectorEvents(IConnector connector)
    {
        connector.ConnectionConnectedEvent -= OnConnectorConnected;
        connector.ConnectionConnectingEvent -= OnConnectorConnecting;
        connector.ConnectionDisconnectedEvent -= OnConnectorDisconnected;
        connector.ConnectionFailedEvent -= OnConnectorFailed;
        connector.OTPChallange -= OnOTPChallange;
        connector.ExternalWebAuthenticationEvent -= OnExternalWebAuthentication;
    }

    private void CleanConnector(IConnector connector)
    {
        UnregisterConnectorEvents(connector);
        try
        {
            _connectionStore.RemoveFromConnectorList(connector);
        }
        finally
        {
            connector.Dispose();
        }
    }

    private async void OnConnectorConnecting(IConnector connector, Connection connection) => await SendStatusAsync(connector, connection);

    private async void OnConnectorConnected(IConnector connector, Connection connection)
    {
        // A connection that came up again starts a fresh reconnect budget.
        _reconnectList.Remove(connection.Id);
        await SendStatusAsync(connector, connection);
        await AddBlockFilterAsync(connector);
    }

    private async void OnConnectorDisconnected(IConnector connector, Connection connection)
    {
        await RemoveBlockFilterAsync(connector);
        CleanConnector(connector);
        await SendStatusAsync(connector, connection);
    }

    /// <summary>
    /// Wrong credentials are never retried; other failures reconnect while the connection asks for
    /// it and the reconnect budget lasts.
    /// </summary>
    private async void OnConnectorFailed(IConnector connector, Connection connection)
    {
        await RemoveBlockFilterAsync(connector);
        CleanConnector(connector);
        await SendStatusAsync(connector, connection);

        if (connection.Status == ConnectionStatus.AuthFailed)
        {
            return;
        }

        await ReconnectAsync(connection);
    }

    private async void OnOTPChallange(Connection connection)
    {
        var eventArgs = new VpnConnectionStatusArgs()
        {
            Id = connection.Id,
            VpnInfo = default,
            Status = connection.Status,
            Context = connection.Context
        };

        await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_USER_CONNECTION_GET_OTP, PayloadTypes.CONNECTION_STATUS, eventArgs);
    }

    private async void OnExternalWebAuthentication(string url, Connection connection)
    {
        var connectionInfo = new WebAuthConnectionInfo
        {
            Url = url,
            Connection = connection.ToInformationDTO()
        };

        await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_EXTERNAL_WEB_AUTH, PayloadTypes.WEB_AUTH_CONNECTION_DTO, connectionInfo);
    }

    #endregion

    #region reconnect

    private async Task ReconnectAsync(Connection connection)
    {
        try
        {
            if (!connection.AutoReconnect || connection.ContainsExcludedSSID() || IpAdressValidator.ContainsExcludedIP(connection))
            {
                return;
            }

            if (_reconnectList.IsMaxReached(connection.Id))
            {
                await _logger.LogWarning($"Reconnecting '{connection.Name}' failed {MAX_RECONNECT_ATTEMPTS} times, giving up");
                _reconnectList.Remove(connection.Id);
                return;
            }

            _reconnectList.AddOrIncrement(connection.Id);
            await _logger.LogInfo($"Reconnecting '{connection.Name}', attempt {_reconnectList.GetValue(connection.Id)}");

            var connector = CreateConnector(FindFreeConnector(), connection);
            await Connect(connection, connector);
        }
        catch (Exception ex)
        {
            await _logger.LogError($"Exception occured while reconnecting '{connection.Name}', exception: '{ex.Message}'");
        }
    }

    #endregion

    #region run connector

    private async Task RunConnectorAsync(Connection connection, IConnector connector)
    {
        if (connector.Initialize())
        {
            RegisterConnectorEvents(connector);
            _connectionStore.AddToConnectorList(connector);
            connector.Connect();
            return;
        }

        await _logger.LogError($"Couldn't establish connection for '{connection.Name}'");
        connection.Status = ConnectionStatus.Failed;
        await SendStatusAsync(connector, connection);
    }

    private async ValueTask CloseConnectionsAsync(Func<IConnector, bool> predicate)
    {
        try
        {
            foreach (var connector in _connectionStore.ConnectorList.Where(predicate))
            {
                // A closed connection must not come back through the reconnect path.
                connector.Connection.AutoReconnect = false;
                connector.Close();
            }
        }
        catch (Exception ex)
        {
            await _logger.LogError($"Something went wrong while closing connections, exception: '{ex.Message}'");
        }
    }

    #endregion

    #region methods

    /// <summary>
    /// The lowest of the OpenVPN slots 0-4 not held by a running connector, or -1 when all are
    /// taken; WireGuard always runs in slot 5.
    /// </summary>
    public int FindFreeConnector()
    {
        var types = ConnectorFactory.GetTypes();
        var taken = _connectionStore.ConnectorList
            .Select(connector => Array.IndexOf(types, connector.GetType()))
            .ToList();

        for (int i = 0; i < 5; i++)
        {
            if (!taken.Contains(i))
            {
                return i;
            }
        }
        return -1;
    }

    public IConnector CreateConnector(int connectorNum, Connection connection) =>
        ConnectorFactory.CreateConnectorInstance(connection.ImportType == ImportTypeEnum.Wireguard && connectorNum != -1 ? 5 : connectorNum, connection, LogDataAdded)
        ?? throw new ArgumentException("Maximum connections limit was reached.");

    /// <summary>
    /// A connection already connecting or connected only gets its status sent again; otherwise the
    /// connector starts in the background and reports through its events.
    /// </summary>
    public async Task Connect(Connection connection, IConnector connector)
    {
        ArgumentNullException.ThrowIfNull(connection, nameof(connection));
        ArgumentNullException.ThrowIfNull(connector, nameof(connector));

        if (await _connectionStore.ConnectionProgressing(connection.Id))
        {
            await _logger.LogInfo($"Connection is in progress '{connection.Name}'");
            var running = GetConnector(connection.Id);
            await SendStatusAsync(running, running?.Connection ?? connection);
            return;
        }

        await _logger.LogInfo($"Establishing connection for '{connection.Name}'");
        _ = Task.Run(async () => await RunConnectorAsync(connection, connector));
    }

    /// <summary>
    /// Without a running connector the client is told the connection is disconnected; expected
    /// marks a caller that knows the connection runs, so a missing connector is logged.
    /// </summary>
    public async Task Disconnect(string connectionId, bool expected = true)
    {
        var connector = GetConnector(connectionId);
        if (connector is null)
        {
            if (expected)
            {
                await _logger.LogWarning($"No running connector found for '{connectionId}'");
            }
            await SendDisconnectedStatusAsync(connectionId);
            return;
        }

        connector.Connection.AutoReconnect = false;
        connector.Close();
    }

    public IConnector? GetConnector(string connectionId) =>
        _connectionStore.ConnectorList.FirstOrDefault(connector => connector.Connection.Id.Equals(connectionId, StringComparison.Ordinal));

    /// <summary>
    /// Closes the connections the user started; system connections stay up.
    /// </summary>
    public async ValueTask CloseAllClientConnections() => await CloseConnectionsAsync(connector => !connector.Connection.IsSystemConnection);

    /// <summary>
    /// Closes everything except the pre-logon connections, which run without a user.
    /// </summary>
    public async ValueTask CloseAllNotPreLogonConnections() => await CloseConnectionsAsync(connector => !connector.Connection.PreLogon);

    #endregion

    #region hosted service

    /// <summary>
    /// Connects the pre-logon system connections, which run without a user being logged on.
    /// </summary>
    public async Task StartAsync(CancellationToken cancellationToken)
    {
        foreach (var connection in _connectionStore.GetSystemConnections().Where(connection => connection.PreLogon && !connection.IsDeactivated))
        {
            try
            {
                await Connect(connection, CreateConnector(FindFreeConnector(), connection));
            }
            catch (Exception ex)
            {
                await _logger.LogError($"Failed starting pre-logon connection '{connection.Name}', exception: '{ex.Message}'");
            }
        }
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        _reconnectList.Clear();
        await CloseConnectionsAsync(_ => true);
    }

    #endregion
}
