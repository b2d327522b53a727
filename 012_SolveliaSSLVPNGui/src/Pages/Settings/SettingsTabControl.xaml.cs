/*
 * Code-behind for the settings tab strip, together with its view model. The view model works out
 * each tab's checked state from the runtime type of the current tab content view model in the
 * shared settings page state. The four navigation commands are built once, by invoking factory
 * delegates in the constructor. Whenever the state reports a tab content change, all four checked
 * flags are re-raised, because one switch can clear one tab and check another.
 */
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Settings;
/// <summary>
/// Interaction logic for SettingsTabControl.xaml
/// </summary>
public partial class SettingsTabControl : UserControl
{
    public SettingsTabControl()
    {
        InitializeComponent();
    }
}

internal class SettingsTabControlVm : VmBase
{
    private readonly States.SettingsPageState _settingsPageState;

    /// <summary>
    /// General counts as checked for either the regular or the Portable tab view model, so both
    /// kinds of content highlight the same tab.
    /// </summary>
    public bool GeneralTabIsChecked => _settingsPageState.CurrentTabContentVm is Settings.SettingsTabs.GeneralTabControlVm
        || _settingsPageState.CurrentTabContentVm is Settings.SettingsTabs.PortableGeneralTabControlVm;

    public bool ConnectionsTabIsChecked => _settingsPageState.CurrentTabContentVm is Settings.SettingsTabs.ConnectionsTabControlVm;

    /// <summary>
    /// Appearance follows the same rule as General: the regular and the Portable view model both
    /// mark this tab.
    /// </summary>
    public bool AppearanceTabIsChecked => _settingsPageState.CurrentTabContentVm is Settings.SettingsTabs.AppearanceTabControlVm
        || _settingsPageState.CurrentTabContentVm is Settings.SettingsTabs.PortableAppearanceTabControlVm;

    public bool AdministrationTabIsChecked => _settingsPageState.CurrentTabContentVm is Settings.SettingsTabs.AdministrationTabControlVm;

    /// <summary>
    /// Read from the static admin flag when bound; nothing in this class raises a change
    /// notification for it.
    /// </summary>
    public bool AdminTabIsVisible => VmBase.IsAdmin;

    public System.Windows.Input.ICommand NavigateGeneralTabCommand { get; }
    public System.Windows.Input.ICommand NavigateConnectionsTabCommand { get; }
    public System.Windows.Input.ICommand NavigateAppearanceTabCommand { get; }
    public System.Windows.Input.ICommand NavigateAdministrationTabCommand { get; }

    public SettingsTabControlVm(States.SettingsPageState settingsPageState,
                Delegates.CreateCommand navigateGeneralTabCommand,
                Delegates.CreateCommand navigateConnectionsTabCommand,
                Delegates.CreateCommand navigateAppearanceTabCommand,
                Delegates.CreateCommand navigateAdministrationTabCommand)
    {
        _settingsPageState = settingsPageState;

        NavigateGeneralTabCommand = navigateGeneralTabCommand.Invoke();
        NavigateConnectionsTabCommand = navigateConnectionsTabCommand.Invoke();
        NavigateAppearanceTabCommand = navigateAppearanceTabCommand.Invoke();
        NavigateAdministrationTabCommand = navigateAdministrationTabCommand.Invoke();

        RegisterEvents();
    }

    private void RegisterEvents()
    {
        _settingsPageState.CurrentTabContentChanged += OnCurrentTabContentChanged;
    }

    private void UnregisterEvents()
    {
        _settingsPageState.CurrentTabContentChanged -= OnCurrentTabContentChanged;
    }

    private void OnCurrentTabContentChanged()
    {
        OnPropertyChanged(nameof(GeneralTabIsChecked));
        OnPropertyChanged(nameof(ConnectionsTabIsChecked));
        OnPropertyChanged(nameof(AppearanceTabIsChecked));
        OnPropertyChanged(nameof(AdministrationTabIsChecked));
    }

    public override void Dispose()
    {
        UnregisterEvents();
        base.Dispose();
    }
}
