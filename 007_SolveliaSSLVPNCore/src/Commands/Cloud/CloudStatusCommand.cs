/*
 * Reads cloud connection arguments from a pipe command's payload and raises the app functions
 * handler's cloud status change with them. It runs synchronously and returns a completed task.
 */
namespace Solvelia.SSLVPN.Core.Commands.Cloud;

using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.EventArguments;

internal class CloudStatusCommand(IAppFunctionsHandler _appFunctionsHandler) : PipeCommandBase
{
    protected override Task ExecuteAsync(PipeCommand pipeCommand)
    {
        var cloudStatusArgs = Solvelia.SSLVPN.DataTransfere.Utilities.ReceiveHandler.Handle<CloudConnectionArgs>(pipeCommand.DataObject.Data);

        ArgumentNullException.ThrowIfNull(cloudStatusArgs, nameof(cloudStatusArgs));

        _appFunctionsHandler.InvokeCloudStatusChanged(cloudStatusArgs);

        return Task.CompletedTask;
    }
}
