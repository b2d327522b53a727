using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Commands;

/// <summary>
/// Hides the application window; the tray icon stays.
/// </summary>
internal class HideCommand : BaseCommand
{
    private readonly ApplicationStore _applicationStore;

    public HideCommand(ApplicationStore applicationStore)
    {
        _applicationStore = applicationStore;
    }

    public override void Execute(object? parameter)
    {
        _applicationStore.HideApplication();
    }
}
