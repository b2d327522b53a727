using Solvelia.SSLVPN.Gui.Navigators;

namespace Solvelia.SSLVPN.Gui.Commands;

/// <summary>
/// Runs the given navigator.
/// </summary>
internal class NavigateCommand : BaseCommand
{
    private readonly INavigator _navigator;

    public NavigateCommand(INavigator navigator)
    {
        _navigator = navigator;
    }

    public override void Execute(object? parameter)
    {
        _navigator.Navigate();
    }
}
