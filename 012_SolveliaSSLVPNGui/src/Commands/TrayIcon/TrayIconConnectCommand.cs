using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Extensions;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.TrayIconCommandContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages.TrayIcon;

namespace Solvelia.SSLVPN.Gui.Commands.TrayIcon;

/// <summary>
/// Tray action that connects one connection; like the home page's connect, a missing PIN,
/// credentials or credential state opens its modal in the main window instead.
/// </summary>
internal class TrayIconConnectCommand : BaseCommandAsync
{
    private readonly CustomTrayIconContextMenuVm _contextMenuVm;
    private readonly IConnectionStore _connectionStore;
    private readonly IConnectionHandler _connectionHandler;
    private readonly ConnectionObject _connectionObject;
    private readonly TrayIconCommandNavigationContextWrapper _navigation;

    public TrayIconConnectCommand(CustomTrayIconContextMenuVm contextMenuVm,
                                  TrayIconCommandConnectionContextWrapper trayIconCommandConnectionContextWrapper,
                                  ConnectionObject connectionObject,
                                  TrayIconCommandNavigationContextWrapper trayIconCommandNavigationContextWrapper,
                                  Action<Exception> exception)
        : base(exception)
    {
        _contextMenuVm = contextMenuVm;
        _connectionStore = trayIconCommandConnectionContextWrapper.ConnectionStore;
        _connectionHandler = trayIconCommandConnectionContextWrapper.ConnectionHandler;
        _connectionObject = connectionObject;
        _navigation = trayIconCommandNavigationContextWrapper;
    }

    protected override async Task ExecuteAsync(object? parameter)
    {
        _contextMenuVm.CommandExecutedAction?.Invoke();

        if (_connectionObject?.Connection == null)
        {
            throw new ArgumentException(ErrorCode.CUMSTOM_TRAY_ICON_NO_CONNECTION.GetErrorString());
        }

        if (_connectionObject.HasUndefinedUserCredentials())
        {
            _navigation.MainLayoutNavigator.Navigate();
            _navigation.UndefinedCredentialsNavigator.Navigate(_connectionObject);
            return;
        }

        if (_connectionObject.ShouldShowPinCreateModal())
        {
            _connectionStore.ConnectAttemt(_connectionObject.Id!);
            _navigation.MainLayoutNavigator.Navigate();
            _navigation.PinCreateModalNavigator.Navigate(_connectionObject);
            return;
        }

        if (_connectionObject.HasWireguardPIN())
        {
            _connectionStore.ConnectAttemt(_connectionObject.Id!);
            _navigation.MainLayoutNavigator.Navigate();
            _navigation.OpenPinModalNavigator.Navigate(_connectionObject);
            return;
        }

        if (_connectionObject.ShouldShowCredentialDialog() &&
            (!_connectionObject.Connection.HasUserName || !_connectionObject.Connection.HasUserPass))
        {
            _navigation.MainLayoutNavigator.Navigate();
            _navigation.OpenCredentialsModalNavigator.Navigate(_connectionObject);
            return;
        }

        await _connectionHandler.ConnectToAsync(_connectionObject.Connection);
        _connectionStore.ConnectAttemt(_connectionObject.Id!);
    }
}
