using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Commands.Update;

/// <summary>
/// Closes the update banner and tells the service the user declined the update.
/// </summary>
internal class CloseUpdateCommand : BaseCommand
{
    private readonly ApplicationStore _applicationStore;
    private readonly IAppFunctionsHandler _appFunctionsHandler;

    public CloseUpdateCommand(ApplicationStore applicationStore, IAppFunctionsHandler appFunctionsHandler)
    {
        _applicationStore = applicationStore;
        _appFunctionsHandler = appFunctionsHandler;
    }

    public override async void Execute(object? parameter)
    {
        _applicationStore.SetUpdateCanceled();
        await _appFunctionsHandler.UpdateCanceled();
    }
}
