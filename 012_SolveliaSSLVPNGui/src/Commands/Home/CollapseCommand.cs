/*
 * Marks the application as collapsed, collapses it, and then returns to the home page. The stored
 * state is set before the window collapses, and navigation waits for both awaited steps.
 */
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Commands.Home;

internal class CollapseCommand : BaseCommandAsync
{
    private readonly ApplicationStore _applicationStore;
    private readonly INavigator _homePageNavigator;

    public CollapseCommand(ApplicationStore applicationStore, INavigator homePageNavigator, Action<Exception> exceptionCallback) : base(exceptionCallback)
    {
        _applicationStore = applicationStore;
        _homePageNavigator = homePageNavigator;
    }

    protected override async Task ExecuteAsync(object parameter)
    {
        await _applicationStore.SetCollapsedStateAsync(true);
        await _applicationStore.CollapseApplicationAsync();

        _homePageNavigator.Navigate();
    }
}
