using Solvelia.SSLVPN.Gui.Navigators;

namespace Solvelia.SSLVPN.Gui.Commands.ContextMenu;

/// <summary>
/// Command to display the export <see cref="Core.Aggregates.ConnectionObject"/> modal.
/// </summary>
internal class ContextExportAllCommand : BaseCommand
{
    private readonly INavigator _exportModalNavigator;
    private readonly INavigator _mainLayoutNavigator;

    /// <summary>
    /// Command to display the export <see cref="Core.Aggregates.ConnectionObject"/> modal.
    /// </summary>
    /// <param name="exportModalNavigator">The modal to trigger the export connection command.</param>
    /// <param name="mainLayoutNavigator">The home layout page.</param>
    public ContextExportAllCommand(INavigator exportModalNavigator, INavigator mainLayoutNavigator)
    {
        _exportModalNavigator = exportModalNavigator;
        _mainLayoutNavigator = mainLayoutNavigator;
    }

    /// <inheritdoc/>
    public override void Execute(object? parameter)
    {
        // The main layout is shown first, because the export modal opens on top of it.
        _mainLayoutNavigator.Navigate();
        _exportModalNavigator.Navigate();
    }
}
