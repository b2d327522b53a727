using System;
using System.Windows.Input;

using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Delegates;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

/// <summary>
/// Warns that excluding Wi-Fi networks needs the location service: open the Windows location
/// settings, or go on to the SSID exclusion anyway.
/// </summary>
internal class LocationWarningModalVm : VmBase
{
    private string _errorMessage = string.Empty;

    public ConnectionObject ConnectionObject { get; }

    public string ConnectionName => ConnectionObject.Connection?.Name ?? string.Empty;

    public string ErrorMessage => _errorMessage;

    public ICommand ContinueCommand { get; }
    public ICommand ShowLocationSettingsCommand { get; }

    public LocationWarningModalVm(ConnectionObject connectionObject,
                                  CreateCommand<ConnectionObject> createExcludeSsidCommand,
                                  CreateCommand createShowLocationSettingsCommand)
    {
        ConnectionObject = connectionObject;
        ContinueCommand = createExcludeSsidCommand.Invoke(connectionObject, ExceptionCallback);
        ShowLocationSettingsCommand = createShowLocationSettingsCommand.Invoke();
    }

    private void ExceptionCallback(Exception ex)
    {
        _errorMessage = ex.Message;
        OnPropertyChanged(nameof(ErrorMessage));
    }
}
