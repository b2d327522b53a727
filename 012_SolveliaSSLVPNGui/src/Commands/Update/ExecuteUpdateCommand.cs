using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Commands.Update;

/// <summary>
/// Asks the service to perform the available update and hides the client meanwhile.
/// </summary>
internal class ExecuteUpdateCommand : BaseCommand
{
    private readonly IAppFunctionsHandler _appFunctionsHandler;
    private readonly ApplicationStore _applicationStore;

    public ExecuteUpdateCommand(IAppFunctionsHandler appFunctionsHandler, ApplicationStore applicationStore)
    {
        _appFunctionsHandler = appFunctionsHandler;
        _applicationStore = applicationStore;
    }

    public override async void Execute(object? parameter)
    {
        await _appFunctionsHandler.StartUpdate();
        _applicationStore.HideApplication();
    }
}
