using Solvelia.SSLVPN.Gui.Navigators;

namespace Solvelia.SSLVPN.Gui.Commands.ContextMenu;

/// <summary>
/// Command to display the export <see cref="Core.Aggregates.ConnectionObject"/>s modal.
/// </summary>
internal class ContextMultiSelectCommand : BaseCommand
{
    private readonly INavigator _multiSelectModalNavigator;
    private readonly INavigator _mainLayoutNavigator;

    /// <summary>
    /// Command to display the export <see cref="Core.Aggregates.ConnectionObject"/>s modal.
    /// </summary>
    /// <param name="exportModalNavigator">The modal to trigger the export connection command.</param>
    /// <param name="mainLayoutNavigator">The home layout page.</param>
    public ContextMultiSelectCommand(INavigator exportModalNavigator, INavigator mainLayoutNavigator)
    {
        _multiSelectModalNavigator = exportModalNavigator;
        _mainLayoutNavigator = mainLayoutNavigator;
    }

    /// <inheritdoc/>
    public override void Execute(object? parameter)
    {
        // The main layout is shown first, because the multi-select modal opens on top of it.
        _mainLayoutNavigator.Navigate();
        _multiSelectModalNavigator.Navigate();
    }
}
