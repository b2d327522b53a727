/*
 * Code-behind for the administration settings tab, together with its view model. The view model
 * binds checkboxes to system settings and to one user setting, and writes each change back through
 * the base class setters. Profile settings decide whether the auto update and DNS leak rows are
 * visible, and the admin flag decides the other rows. Each row's opacity and its "Changable" flag
 * come from that visibility. Turning DNS leak prevention on takes two steps: the setter only
 * raises a warning and navigates to a confirmation, and the value is stored once the settings page
 * state raises its applied event.
 */
using System.Windows.Controls;

using Solvelia.SSLVPN.Gui.Extensions;

namespace Solvelia.SSLVPN.Gui.Pages.Settings.SettingsTabs;
/// <summary>
/// Interaction logic for AdministrationTabControl.xaml
/// </summary>
public partial class AdministrationTabControl : UserControl
{
    public AdministrationTabControl()
    {
        InitializeComponent();
    }
}

internal class AdministrationTabControlVm : VmBaseWithSettings
{
    private readonly Stores.ApplicationStore _applicationStore;
    private readonly Navigators.INavigator _pdnsleaksWarningNavigator;
    private readonly States.SettingsPageState _settingsPageState;

    /// <summary>
    /// The info text shows only when both profile-controlled rows are hidden.
    /// </summary>
    public bool AdminInfoTextVisible => !IsAutoUpdateVisible && !IsDnsLeakVisible;

    public bool IsAutoUpdateEnabled => !IsPortable;

    /// <summary>
    /// Visible when there are no profile settings or the profile marks this option as Custom; any
    /// other setting type hides the row and makes IsAutoUpdateChangable true.
    /// </summary>
    public bool IsAutoUpdateVisible => ProfileSettings == null || ProfileSettings.EnableAutoUpdates == Profiles.Enumerations.SettingsType.Custom;
    public bool IsCheckedAutoupdate
    {
        get => SystemSettings.AutoUpdate;
        set
        {
            SystemSettings.AutoUpdate = value;
            SetSystemSettings(SystemSettings);
        }
    }

    public bool IsDnsLeakVisible => ProfileSettings == null || ProfileSettings.PreventDnsLeaks == Profiles.Enumerations.SettingsType.Custom;
    public bool IsCheckedDnsLeak
    {
        get => SystemSettings.PreventDnsLeaks;
        set
        {
            // Enabling does not store anything here: it posts the warning and opens the
            // confirmation, and the value is only written later by OnPreventDnsLeaksApplied.
            // Disabling is stored immediately.
            if (value)
            {
                _settingsPageState.SetErrorAsync(Enumerations.ErrorTypes.ERROR_WARNING,
                    "SettingsPageOptionPreventDnsLeaksWarning".GetString());
                _pdnsleaksWarningNavigator.Navigate();
            }
            else
            {
                SystemSettings.PreventDnsLeaks = value;
                SetSystemSettings(SystemSettings);
            }
        }
    }

    /// <summary>
    /// Opacity is 1 for a visible row and 0.5 otherwise; for example, a profile with a non-Custom
    /// update setting gives 0.5.
    /// </summary>
    public double AutoUpdateOpacity => IsAutoUpdateVisible ? 1 : 0.5;
    public double DnsLeakOpacity => IsDnsLeakVisible ? 1 : 0.5;

    public double BlockPasswordResetOpacity => IsBlockPasswordResetVisible ? 1 : 0.5;
    public bool IsBlockPasswordResetVisible => VmBase.IsAdmin;
    public bool IsCheckedBlockPasswordReset
    {
        get => Settings.BlockPasswordReset;
        set
        {
            Settings.BlockPasswordReset = value;
            // Unlike the other rows, this value is saved through SetSettings with a named key and
            // value pair, not through the system settings object.
            SetSettings(ExceptionCallback, ("BlockPasswordReset", value));
        }
    }

    public double SplitDnsOpacity => IsSplitDnsVisible ? 1 : 0.5;
    public bool IsSplitDnsVisible => VmBase.IsAdmin;
    public bool IsCheckedSplitDns
    {
        get => SystemSettings.SplitDns;
        set
        {
            SystemSettings.SplitDns = value;
            SetSystemSettings(SystemSettings);
        }
    }

    public double ShowUpdateDialogOpacity => IsShowUpdateDailogVisible ? 1 : 0.5;
    public bool IsShowUpdateDailogVisible => VmBase.IsAdmin;
    public bool IsCheckedShowUpdateDialog
    {
        get => SystemSettings.ShowUpdateDialog;
        set
        {
            SystemSettings.ShowUpdateDialog = value;
            SetSystemSettings(SystemSettings);
        }
    }

    public string ToolTipText => Extensions.ApplicationResourceExtension.GetErrorString(SSLVPN.Enumerations.ErrorCode.ENABLE_PORTABLE_FNC, []);
    /// <summary>
    /// Each "Changable" flag is the inverse of its row's visibility.
    /// </summary>
    public bool IsAutoUpdateChangable => !IsAutoUpdateVisible;
    public bool IsDnsLeakChangable => !IsDnsLeakVisible;
    public bool IsBlockPasswordResetChangable => !IsBlockPasswordResetVisible;
    public bool IsSplitDnsChangable => !IsSplitDnsVisible;
    public bool IsShowUpdateDialogChangable => !IsShowUpdateDailogVisible;

    public AdministrationTabControlVm(
        Core.IAppSettingsHandler appSettingsHandler,
        Stores.ApplicationStore applicationStore,
        States.SettingsPageState settingsPageState,
        Navigators.INavigator pdnsleaksWarningNavigator) : base(appSettingsHandler, applicationStore)
    {
        _applicationStore = applicationStore;
        _settingsPageState = settingsPageState;
        _pdnsleaksWarningNavigator = pdnsleaksWarningNavigator;
        RegisterEvents();
    }

    private void RegisterEvents()
    {
        _applicationStore.SystemSettingsChanged += OnSystemSettingsChanged;
        _settingsPageState.PreventDnsLeaksApplied += OnPreventDnsLeaksApplied;
    }

    /// <summary>
    /// Runs after the user confirms the warning. The value is stored as true, and the change
    /// notification is raised so the checkbox, which stayed unchecked, now shows it.
    /// </summary>
    private void OnPreventDnsLeaksApplied()
    {
        SystemSettings.PreventDnsLeaks = true;
        SetSystemSettings(SystemSettings);
        OnPropertyChanged(nameof(IsCheckedDnsLeak));
    }

    private void UnregisterEvents()
    {
        _applicationStore.SystemSettingsChanged -= OnSystemSettingsChanged;
        _settingsPageState.PreventDnsLeaksApplied -= OnPreventDnsLeaksApplied;
    }

    /// <summary>
    /// An external system settings change refreshes only the auto update and DNS leak checkboxes.
    /// </summary>
    private void OnSystemSettingsChanged()
    {
        OnPropertyChanged(nameof(IsCheckedAutoupdate));
        OnPropertyChanged(nameof(IsCheckedDnsLeak));
    }

    private void ExceptionCallback(Exception exception)
    {

    }

    public override void Dispose()
    {
        UnregisterEvents();
        base.Dispose();
    }
}
