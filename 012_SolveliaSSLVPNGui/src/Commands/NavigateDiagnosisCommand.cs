using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Commands;

/// <summary>
/// Opens the diagnosis page at full size; the portable edition gets its own diagnosis page.
/// </summary>
internal class NavigateDiagnosisCommand : BaseCommand
{
    private readonly ApplicationStore _applicationStore;
    private readonly INavigator _diagnosisNavigator;
    private readonly INavigator _portableDiagnosisNavigator;

    public NavigateDiagnosisCommand(ApplicationStore applicationStore, INavigator diagnosisNavigator, INavigator portableDiagnosisNavigator)
    {
        _applicationStore = applicationStore;
        _diagnosisNavigator = diagnosisNavigator;
        _portableDiagnosisNavigator = portableDiagnosisNavigator;
    }

    public override async void Execute(object? parameter)
    {
        if (_applicationStore.IsCollapsed)
        {
            await _applicationStore.SetCollapsedStateAsync(false);
            await _applicationStore.ExpandApplicationAsync();
        }

        if (_applicationStore.IsPortable)
        {
            _portableDiagnosisNavigator.Navigate();
        }
        else
        {
            _diagnosisNavigator.Navigate();
        }
    }
}
