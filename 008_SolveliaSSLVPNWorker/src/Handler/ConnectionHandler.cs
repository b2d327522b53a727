using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Enumerations.Connection;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Worker.Stores;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Handler;

/// <summary>
/// Keeps the system connections: stored in the service registry, held in the connection store and
/// handed to the client whenever they change and when it connects.
/// </summary>
[SupportedOSPlatform("Windows")]
internal class ConnectionHandler : HandlerBase
{
    private readonly IServiceLogger _logger;
    private readonly IServiceRegistryProvider _serviceRegistryProvider;
    private readonly ConnectionStore _connectionStore;
    private readonly AsyncPipeHandler _asyncPipeHandler;

    public ConnectionHandler(IServiceLogger logger, IServiceRegistryProvider serviceRegistryProvider,
        ServiceStore serviceStore, ConnectionStore connectionStore, AsyncPipeHandler asyncPipeHandler)
        : base(serviceStore, connectionStore)
    {
        _logger = logger;
        _serviceRegistryProvider = serviceRegistryProvider;
        _connectionStore = connectionStore;
        _asyncPipeHandler = asyncPipeHandler;

        RegisterEvents();
    }

    private void RegisterEvents()
    {
        _asyncPipeHandler.ClientConnected += OnClientConnected;
        _connectionStore.ConnectionListChanged += OnConnectionListChanged;
        _connectionStore.RemovedFromConnectionList += OnRemovedFromConnectionList;
    }

    private void UnregisterEvents()
    {
        _asyncPipeHandler.ClientConnected -= OnClientConnected;
        _connectionStore.ConnectionListChanged -= OnConnectionListChanged;
        _connectionStore.RemovedFromConnectionList -= OnRemovedFromConnectionList;
    }

    /// <summary>
    /// A newly connected client gets every system connection, then the loaded notice.
    /// </summary>
    private async void OnClientConnected()
    {
        foreach (var connection in SystemConnections)
        {
            await _asyncPipeHandler.SendDataCommandAsync(CommandTypes.CMD_SYSCONNECTION_LIST, PayloadTypes.CONNECTION_DTO, connection.ToSafeDTO());
        }

        await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_CONNECTIONS_LOADED, PayloadTypes.STRING, string.Empty);
    }

    private async void OnConnectionListChanged(ConnectionUpdate connectionUpdate, Connection connection)
    {
        if (!connection.IsSystemConnection)
        {
            return;
        }

        var commandType = connectionUpdate == ConnectionUpdate.Added
            ? CommandTypes.CMD_SYSCONNECTION_ADD
            : CommandTypes.CMD_SYSCONNECTION_UPDATED;
        await _asyncPipeHandler.SendDataCommandAsync(commandType, PayloadTypes.CONNECTION_DTO, connection.ToSafeDTO());
    }

    private async void OnRemovedFromConnectionList(string connectionId)
    {
        await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_SYSCONNECTION_REMOVE, PayloadTypes.STRING, connectionId);
    }

    /// <summary>
    /// Loads the stored system connections into the store, without telling the client.
    /// </summary>
    internal async Task InitializeConnectionsAsync()
    {
        try
        {
            foreach (var connectionDTO in _serviceRegistryProvider.GetConnections())
            {
                _connectionStore.AddLoadedConnection(connectionDTO.ToConnection());
            }
        }
        catch (Exception ex)
        {
            await _logger.LogError($"Failed loading system connections, exception: '{ex.Message}'");
        }
    }

    internal async Task AddSysConnection(ConnectionSafeDTO connectionSafeDTO)
    {
        var connection = connectionSafeDTO.ToConnection();
        await _serviceRegistryProvider.AddConnection(connection.ToDTO());
        _connectionStore.AddToConnectionList(connection);
        await _logger.LogInfo($"Added system connection '{connection.Name}'", connection.Id);
    }

    internal async Task UpdateSysConnection(ConnectionSafeDTO connectionSafeDTO)
    {
        var connection = connectionSafeDTO.ToConnection();
        await _serviceRegistryProvider.AddConnection(connection.ToDTO());
        _connectionStore.UpdateConnectionList(connection);
    }

    internal async Task RemoveSysConnection(string connectionId)
    {
        await _serviceRegistryProvider.DeleteConnection(connectionId);
        _connectionStore.RemoveFromConnectionList(connectionId);
        await _logger.LogInfo("Removed system connection", connectionId);
    }

    internal Task DeletePinAsync(ConnectionSafeDTO connectionSafeDTO)
    {
        _serviceRegistryProvider.DeletePin(connectionSafeDTO.Id);

        var connection = _connectionStore.FindConnectionById(connectionSafeDTO.Id);
        connection.Pin?.Clear();
        connection.Pin = null;
        _connectionStore.UpdateConnectionList(connection);
        return Task.CompletedTask;
    }

    internal async Task DeleteSystemUserCredentials(ConnectionSafeDTO? connectionSafeDTO)
    {
        ArgumentNullException.ThrowIfNull(connectionSafeDTO, nameof(connectionSafeDTO));

        await _serviceRegistryProvider.DeleteUserCredentials(connectionSafeDTO.Id);

        var connection = _connectionStore.FindConnectionById(connectionSafeDTO.Id);
        connection.HasUserName = false;
        connection.HasUserPass = false;
        connection.UserName?.Clear();
        connection.UserPass?.Clear();
        _connectionStore.UpdateConnectionList(connection);
    }

    internal ValueTask Dispose()
    {
        UnregisterEvents();
        return ValueTask.CompletedTask;
    }
}
