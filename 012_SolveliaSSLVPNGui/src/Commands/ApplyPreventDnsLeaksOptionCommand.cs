using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Commands;

/// <summary>
/// Confirms the DNS leak warning: the administration tab then turns the option on, and the modal
/// closes.
/// </summary>
internal class ApplyPreventDnsLeaksOptionCommand : BaseCommand
{
    private readonly SettingsPageState _settingsPageState;
    private readonly INavigator _closeModalNavigator;

    public ApplyPreventDnsLeaksOptionCommand(SettingsPageState settingsPageState, INavigator closeModalNavigator)
    {
        _settingsPageState = settingsPageState;
        _closeModalNavigator = closeModalNavigator;
    }

    public override void Execute(object? parameter)
    {
        _settingsPageState.OnPreventDnsLeaksApplied();
        _closeModalNavigator.Navigate();
    }
}
