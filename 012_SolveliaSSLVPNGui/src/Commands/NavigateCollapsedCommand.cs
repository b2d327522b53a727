using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Commands;

/// <summary>
/// Leaves the collapsed window for full size, then runs the given navigator.
/// </summary>
internal class NavigateCollapsedCommand : BaseCommand
{
    private readonly ApplicationStore _applicationStore;
    private readonly INavigator _navigator;

    public NavigateCollapsedCommand(ApplicationStore applicationStore, INavigator navigator)
    {
        _applicationStore = applicationStore;
        _navigator = navigator;
    }

    public override async void Execute(object? parameter)
    {
        if (_applicationStore.IsCollapsed)
        {
            await _applicationStore.SetCollapsedStateAsync(false);
            await _applicationStore.ExpandApplicationAsync();
        }

        _navigator.Navigate();
    }
}
