/*
 * Receives over the pipe the number of system connections whose deletion failed and forwards it to
 * the connection store.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Core.Stores;

namespace Solvelia.SSLVPN.Core.Commands.Client;

internal class MultiDeleteReceiveCommand : PipeCommandBase, IPipeCommand
{
    private readonly IConnectionStore _connectionStore;

    public MultiDeleteReceiveCommand(IConnectionStore connectionStore)
    {
        _connectionStore = connectionStore;
    }

    protected override async Task ExecuteAsync(PipeCommand pipeCommand)
    {
        // The '?? "0"' only covers ToString returning null; non-numeric text makes int.Parse
        // throw.
        int failedCount = int.Parse(((PipeCommand.Payload<object>)pipeCommand.DataObject).Data.ToString() ?? "0");
        await _connectionStore.ReceivedFailedSystemConnectionDeletions(failedCount);
    }
}
