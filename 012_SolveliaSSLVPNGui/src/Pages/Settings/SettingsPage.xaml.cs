/*
 * Code-behind for the settings page view, together with its view model. The view model exposes the
 * tab strip's view model and mirrors the current tab content and modal, which are held in a shared
 * settings page state. It navigates to the general step once during construction. It then listens
 * to the state's change events and re-raises property change notifications so bindings refresh,
 * and Dispose detaches those handlers.
 */
using System.Windows.Controls;


namespace Solvelia.SSLVPN.Gui.Pages.Settings;
/// <summary>
/// Interaction logic for SettingsPage.xaml
/// </summary>
public partial class SettingsPage : UserControl
{
    public SettingsPage()
    {
        InitializeComponent();
    }
}

internal class SettingsPageVm : VmBase
{
    private readonly States.SettingsPageState _settingsPageState;
    public VmBase TabItemControlVm { get; }
    public VmBase? CurrentTabContentVm => _settingsPageState.CurrentTabContentVm;
    public VmBase? CurrentModalVm => _settingsPageState.CurrentModal;
    public bool IsModalOpen => _settingsPageState.CurrentModal != null;

    public SettingsPageVm(States.SettingsPageState settingsPageState,
                          VmBase settingsTabControlVm,
                          Navigators.INavigator generalStepNavigator)
    {
        _settingsPageState = settingsPageState;
        TabItemControlVm = settingsTabControlVm;

        generalStepNavigator.Navigate();

        RegisterEvents();
    }

    public void RegisterEvents()
    {
        _settingsPageState.CurrentTabContentChanged += OnCurrentTabContentChanged;
        _settingsPageState.CurrentModalChanged += OnCurrentModalChanged;
    }

    public void UnregisterEvents()
    {
        _settingsPageState.CurrentTabContentChanged -= OnCurrentTabContentChanged;
        _settingsPageState.CurrentModalChanged -= OnCurrentModalChanged;
    }

    private void OnCurrentTabContentChanged()
    {
        OnPropertyChanged(nameof(CurrentTabContentVm));
    }

    private void OnCurrentModalChanged()
    {
        OnPropertyChanged(nameof(CurrentModalVm));
        // IsModalOpen is computed from CurrentModal, so one modal change must raise both names.
        OnPropertyChanged(nameof(IsModalOpen));
    }

    public override void Dispose()
    {
        UnregisterEvents();
        base.Dispose();
    }
}
