/*
 * Resets the stored PIN of one connection at the cloud's request. For a system connection it wipes
 * the PIN in memory, deletes it from the registry and saves the updated connection through
 * ConnectionHandler. A non-system id is forwarded to the client over the pipe only while a client
 * is connected; otherwise the job fails with an error code. On success it replies with the
 * refreshed list through the shared ConnectionGetCommand.
 */
using Newtonsoft.Json;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.Connections;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Extensions;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Stores;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.CloudCommands.Connections;

[SupportedOSPlatform("Windows")]
internal class ConnectionResetPinCommand : BaseCloudCommand, ICloudCommand
{
    private readonly IServiceRegistryProvider _serviceRegistryProvider;
    private readonly IServiceLogger _serviceLogger;
    private readonly AsyncPipeHandler _asyncPipeHandler;
    private readonly ServiceStore _serviceStore;
    private readonly ConnectionStore _connectionStore;
    private readonly ConnectionHandler _connectionHandler;
    private readonly ConnectionGetCommand _connectionGetCommand;

    public ConnectionResetPinCommand(
        IServiceLogger serviceLogger,
        IServiceRegistryProvider serviceRegistryProvider,
        AsyncPipeHandler asyncPipeHandler,
        ServiceStore serviceStore,
        CloudStore cloudStore,
        ConnectionStore connectionStore,
        ConnectionHandler connectionHandler,
        ConnectionGetCommand connectionGetCommand)
        : base(serviceLogger, cloudStore, connectionStore)
    {
        _serviceRegistryProvider = serviceRegistryProvider;
        _asyncPipeHandler = asyncPipeHandler;
        _serviceStore = serviceStore;
        _connectionStore = connectionStore;
        _connectionGetCommand = connectionGetCommand;
        _connectionHandler = connectionHandler;
        _serviceLogger = serviceLogger;
    }

    public async Task Execute(NotifyDTO notifyDTO, JobReceivedDTO jobReceivedDTO)
    {
        var data = jobReceivedDTO.Payload.Data.ToString();
        var connectionResetPin = JsonConvert.DeserializeObject<ConnectionResetPinDTO>(data ?? string.Empty)
                                ?? throw new InvalidOperationException("CONNECTION_RESET_PIN_ERROR");

        await _serviceLogger.LogInfo($"Resetting PIN for connection id = {connectionResetPin.ConnectionId}");

        var found = SearchInSystemConnections(connectionResetPin.ConnectionId);

        // Requires both a system hit and a non-null connection object.
        if (found is { Key: true, Value: not null })
        {
            // Clear wipes the SecureString contents before the reference is dropped. The
            // null-conditional call skips connections that have no PIN.
            found.Value.Pin?.Clear();
            found.Value.Pin = null;

            await _serviceLogger.LogInfo("Deleting PIN and updating system connection");

            // The registry copy is deleted by id as well, so the PIN is not kept in storage after
            // the reset.
            _serviceRegistryProvider.DeletePin(found.Value.Id);
            // Saved after Pin is set to null, so the stored connection carries no PIN.
            await _connectionHandler.UpdateSysConnection(found.Value.ToSafeDTO());
        }
        else if (_serviceStore.ClientIsConnected)
        {
            await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_USER_CONNECTION_RESET_PIN,
                PayloadTypes.STRING,
                connectionResetPin.ConnectionId);
        }
        else
        {
            throw new InvalidOperationException("CONNECTION_RESET_PIN_ERROR");
        }

        // The job response is built by ConnectionGetCommand and may arrive asynchronously if the
        // client is connected.
        await _connectionGetCommand.Execute(notifyDTO, jobReceivedDTO);
        await UpdateCloudCommandAsync(jobReceivedDTO);
    }
}
