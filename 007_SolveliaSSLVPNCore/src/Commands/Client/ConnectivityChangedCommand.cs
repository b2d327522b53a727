namespace Solvelia.SSLVPN.Core.Commands.Client;

using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Enumerations;

internal class ConnectivityChangedCommand(IAppFunctionsHandler _appFunctionsHandler) : PipeCommandBase
{
    protected override Task ExecuteAsync(PipeCommand pipeCommand)
    {
        // The payload is cast directly, so a boxed value of another type throws
        // InvalidCastException.
        var networkConnectivity = (NetworkConnectivity)pipeCommand.DataObject.Data;
        _appFunctionsHandler.InvokeNetworkChanged(networkConnectivity);

        return Task.CompletedTask;
    }
}
