/*
 * Does the reverse of the collapse command: it clears the stored collapsed state, expands the
 * application, and then returns to the home page. Each step is awaited before the next, so
 * navigation happens only after both complete.
 */
using System.Diagnostics.CodeAnalysis;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Commands.Home;

internal class ExpandCommand : BaseCommandAsync
{
    private readonly ApplicationStore _applicationStore;
    private readonly INavigator _homePageNavigator;

    public ExpandCommand(ApplicationStore applicationStore, INavigator homePageNavigator, Action<Exception> exceptionCallback) : base(exceptionCallback)
    {
        _applicationStore = applicationStore;
        _homePageNavigator = homePageNavigator;
    }

    protected override async Task ExecuteAsync(object parameter)
    {
        await _applicationStore.SetCollapsedStateAsync(false);
        await _applicationStore.ExpandApplicationAsync();

        _homePageNavigator.Navigate();
    }
}
