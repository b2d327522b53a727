/*
 * Removes one connection by id at the cloud's request, then replies with the refreshed list
 * through the shared ConnectionGetCommand. A progressing connection or a cloud-controlled one is
 * refused with an InvalidOperationException carrying an error code. A system connection is removed
 * locally through ConnectionHandler. Any other id is forwarded to the client over the pipe as a
 * user-connection removal.
 */
using Newtonsoft.Json;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.Connections;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Extensions;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Stores;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.CloudCommands.Connections;

[SupportedOSPlatform("Windows")]
internal class ConnectionRemoveCommand : BaseCloudCommand, ICloudCommand
{
    private readonly ConnectionStore _connectionStore;
    private readonly ConnectionHandler _connectionHandler;
    private readonly AsyncPipeHandler _asyncPipeHandler;
    private readonly ConnectionGetCommand _connectionGetCommand;
    private readonly IServiceLogger _serviceLogger;

    public ConnectionRemoveCommand(
        IServiceLogger serviceLogger,
        CloudStore cloudStore,
        ConnectionStore connectionStore,
        AsyncPipeHandler asyncPipeHandler,
        ConnectionHandler connectionHandler,
        ConnectionGetCommand connectionGetCommand)
        : base(serviceLogger, cloudStore, connectionStore)
    {
        _connectionStore = connectionStore;
        _connectionHandler = connectionHandler;
        _asyncPipeHandler = asyncPipeHandler;
        _connectionGetCommand = connectionGetCommand;
        _serviceLogger = serviceLogger;
    }

    public async Task Execute(NotifyDTO notifyDTO, JobReceivedDTO jobReceivedDTO)
    {
        var data = jobReceivedDTO.Payload.Data.ToString();
        var connectionRemove = JsonConvert.DeserializeObject<ConnectionRemoveDTO>(data ?? string.Empty)
                              ?? throw new InvalidOperationException("CONNECTION_REMOVE_INVALID_ID");

        await _serviceLogger.LogInfo($"Removing connection id = {connectionRemove.ConnectionId}");

        // Checked before the lookup, so an active connection is refused even if it is not a system
        // one.
        if (await _connectionStore.ConnectionProgressing(connectionRemove.ConnectionId))
        {
            throw new InvalidOperationException("CONNECTION_REMOVE_OBJECT_IS_ACTIVE");
        }

        // Key tells whether the id is a system connection, and Value holds it when found.
        var found = SearchInSystemConnections(connectionRemove.ConnectionId);

        // A null Value compares as not cloud-controlled and falls through.
        if (found.Value?.IsCloudControlled == true)
        {
            throw new InvalidOperationException("CONNECTION_CANNOT_BE_REMOVED");
        }

        if (found.Key)
        {
            await _serviceLogger.LogInfo("Removing system connection");
            await _connectionHandler.RemoveSysConnection(connectionRemove.ConnectionId);
        }
        else
        {
            // The client is not checked for connection here; the request goes to the pipe
            // regardless.
            await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_USER_CONNECTION_REMOVE,
                PayloadTypes.STRING,
                connectionRemove.ConnectionId);
        }

        // The reply comes from ConnectionGetCommand, which may send later from its event or
        // timeout after this method has returned.
        await _connectionGetCommand.Execute(notifyDTO, jobReceivedDTO);
        await UpdateCloudCommandAsync(jobReceivedDTO);
    }
}
