/*
 * Applies a connection status update from the pipe to the matching stored connection. Status and
 * context are copied onto it, and a disconnect may start a failed-challenge flow. The context is
 * refreshed when the update says it changed, then the store is notified. Finally the last
 * connected id is recorded in app settings. Both helpers catch their own exceptions, so failures
 * inside them do not abort the command.
 */
namespace Solvelia.SSLVPN.Core.Commands.Connections;

using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Core.Stores;

internal class ConnectionStatusChangedCommand(
    IClientLogger _clientLogger,
    IConnectionStore _connectionStore,
    IAppSettingsHandler _appSettingsHandler,
    IConnectionHandler _connectionHandler) : PipeCommandBase
{
    /// <summary>
    /// System connections are skipped. For the others, a failed context update is logged as an
    /// error rather than thrown.
    /// </summary>
    private async ValueTask UpdateConnectionContextAsync(ConnectionObject connectionObject)
    {
        if (connectionObject.Connection.IsSystemConnection)
        {
            return;
        }

        try
        {
            await _connectionHandler.UpdateConnectionContextAsync(connectionObject.Connection);
        }
        catch (Exception exception)
        {
            await _clientLogger.LogError($"Failed update connection context, exception: '{exception.Message}'");
        }
    }

    private async ValueTask UpdateLastConnection(VpnConnectionStatusArgs args)
    {
        try
        {
            // Only a Connected status is remembered. The settings are changed in place and then
            // saved, and any failure here is swallowed.
            if (args.Status == Enumerations.Connection.ConnectionStatus.Connected)
            {
                _appSettingsHandler.Settings.LastConnection = args.Id;
                await _appSettingsHandler.SetAppSettingsAsync(_appSettingsHandler.Settings);
            }
        }
        catch (Exception)
        {
        }
    }

    protected override async Task ExecuteAsync(PipeCommand pipeCommand)
    {
        var args = Solvelia.SSLVPN.DataTransfere.Utilities.ReceiveHandler.Handle<VpnConnectionStatusArgs>(pipeCommand.DataObject.Data);

        ArgumentNullException.ThrowIfNull(args, nameof(VpnConnectionStatusArgs));

        // The connection is matched by exact ordinal id, and no match throws
        // ArgumentNullException.
        var connectionObject = _connectionStore.Connections.FirstOrDefault(item => item.Connection.Id.Equals(args.Id, StringComparison.Ordinal));

        ArgumentNullException.ThrowIfNull(connectionObject, nameof(ConnectionObject));

        connectionObject.Connection.Status = args.Status;
        connectionObject.Connection.Context = args.Context;
        connectionObject.LastMessage = args.Context.LastErrorText;

        // A disconnect on a connection that uses a user name or user password starts the store's
        // failed-challenge handling.
        if (args.Status == Enumerations.Connection.ConnectionStatus.Disconnected)
        {
            if (connectionObject.Connection.HasUserName || connectionObject.Connection.HasUserPass)
            {
                _connectionStore.StartChallengeFailed(connectionObject);
            }
        }

        if (args.Context.StatusChanged)
        {
            await UpdateConnectionContextAsync(connectionObject);
        }

        await _connectionStore.UpdateConnectionStatusAsync(args, connectionObject);

        await UpdateLastConnection(args);
    }
}
