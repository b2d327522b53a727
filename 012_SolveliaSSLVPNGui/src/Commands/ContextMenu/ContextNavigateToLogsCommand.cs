using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Commands.ContextMenu;

/// <summary>
/// Command to navigate to the log page and setting up filters.
/// </summary>
internal class ContextNavigateToLogsCommand : BaseCommand
{
    private readonly ApplicationStore _applicationStore;
    private readonly LogPageState _logPageState;
    private readonly INavigator _logPageNavigator;

    /// <summary>
    /// Initializes a new instance of the <see cref="ContextNavigateToLogsCommand"/> class.
    /// </summary>
    /// <param name="applicationStore">The application store.</param>
    /// <param name="logPageState">The log page state.</param>
    /// <param name="logPageNavigator">The log page navigator.</param>
    public ContextNavigateToLogsCommand(ApplicationStore applicationStore, LogPageState logPageState, INavigator logPageNavigator)
    {
        _applicationStore = applicationStore;
        _logPageState = logPageState;
        _logPageNavigator = logPageNavigator;
    }

    /// <summary>
    /// Triggers the navigation to the log page when a user clicks on a tray icon menu item.
    /// </summary>
    /// <param name="parameter">The command parameter.</param>
    public override async void Execute(object? parameter)
    {
        // A collapsed window is expanded before navigating, so the log page is visible.
        if (_applicationStore.IsCollapsed)
        {
            await _applicationStore.SetCollapsedStateAsync(false);
            await _applicationStore.ExpandApplicationAsync();
        }

        // The filter tag is set before navigating, so the log page opens already filtered to
        // connection entries.
        await _logPageState.SetLogTagAsync("Connection");
        _logPageNavigator.Navigate();
    }
}
