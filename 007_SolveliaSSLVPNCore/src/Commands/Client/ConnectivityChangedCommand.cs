namespace Solvelia.SSLVPN.Core.Commands.Client;

using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Enumerations;

internal class ConnectivityChangedCommand(IAppFunctionsHandler _appFunctionsHandler) : PipeCommandBase
{
    protected override Task ExecuteAsync(PipeCommand pipeCommand)
    {
        // The JSON payload arrives as a boxed Int64, so it is converted before the cast.
        var networkConnectivity = (NetworkConnectivity)Convert.ToInt32(pipeCommand.DataObject.Data);
        _appFunctionsHandler.InvokeNetworkChanged(networkConnectivity);

        return Task.CompletedTask;
    }
}
