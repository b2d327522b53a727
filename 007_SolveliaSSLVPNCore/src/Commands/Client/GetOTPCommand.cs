/*
 * Starts a one-time-password challenge in the connection store, using connection status arguments
 * read from a pipe command's payload. The call is synchronous.
 */
namespace Solvelia.SSLVPN.Core.Commands.Client;

using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Core.Stores;

internal class GetOTPCommand(IConnectionStore _connectionStore) : PipeCommandBase
{
    protected override Task ExecuteAsync(PipeCommand pipeCommand)
    {
        var statusArgs = Solvelia.SSLVPN.DataTransfere.Utilities.ReceiveHandler.Handle<VpnConnectionStatusArgs>(pipeCommand.DataObject.Data);

        // Null arguments throw, so no challenge starts.
        ArgumentNullException.ThrowIfNull(statusArgs, nameof(statusArgs));

        _connectionStore.StartOTPChallenge(statusArgs);

        return Task.CompletedTask;
    }
}
