/*
 * Passes updater status received over the pipe to the app functions handler after deserializing it
 * to UpdaterStatusArgs. A null result throws ArgumentNullException instead of being forwarded.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using Solvelia.SSLVPN.EventArguments;

namespace Solvelia.SSLVPN.Core.Commands.Client;

internal class UpdaterStatusChangedCommand : PipeCommandBase, IPipeCommand
{
    private readonly IAppFunctionsHandler _appFunctionsHandler;

    public UpdaterStatusChangedCommand(IAppFunctionsHandler appFunctionsHandler)
    {
        _appFunctionsHandler = appFunctionsHandler;
    }

    protected override Task ExecuteAsync(PipeCommand pipeCommand)
    {
        var updaterStatusArgs = ReceiveHandler.Handle<UpdaterStatusArgs>(((PipeCommand.Payload<object>)pipeCommand.DataObject).Data);
        ArgumentNullException.ThrowIfNull(updaterStatusArgs, "UpdaterStatusArgs");

        // Nothing else is processed here; the returned task is already complete.
        _appFunctionsHandler.SetUpdaterStatus(updaterStatusArgs);
        return Task.CompletedTask;
    }
}
