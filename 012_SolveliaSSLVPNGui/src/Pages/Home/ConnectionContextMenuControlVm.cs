using System;
using System.Windows.Input;

using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.HomePageContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;
using Status = Solvelia.SSLVPN.Enumerations.Connection.ConnectionStatus;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

/// <summary>
/// Context menu of one connection, opened from a list item or from the selected connection; each
/// entry closes the menu of the view model that opened it.
/// </summary>
internal class ConnectionContextMenuControlVm : VmBase
{
    private readonly IConnectionHandler _connectionHandler;
    private readonly ApplicationStore _applicationStore;
    private readonly HomePageState _homePageState;
    private readonly INavigator _openErrorModalNavigator;

    public ConnectionObject ConnectionObject { get; }

    public bool IsConnected => ConnectionObject.Connection?.Status is Status.Connected or Status.Connecting;

    public bool IsDisconnected => !IsConnected;

    public bool HasCredentials => ConnectionObject.Connection?.HasUserName == true || ConnectionObject.Connection?.HasUserPass == true;

    public bool HasPin => ConnectionObject.HasPin;

    public bool IsWireguard => ConnectionObject.Connection?.ImportType == ImportTypeEnum.Wireguard;

    public bool IsPortable => _applicationStore.IsPortable;

    public ICommand ConnectCommand { get; }
    public ICommand DisconnectCommand { get; }
    public ICommand EditCredentialsCommand { get; }
    public ICommand DeleteCredentialsCommand { get; }
    public ICommand ShowDetailsCommand { get; }
    public ICommand DeleteCommand { get; }
    public ICommand NavigateDiagnosisCommand { get; }
    public ICommand NavigateEditCommand { get; }
    public ICommand LogPageNavigatorCommand { get; }
    public ICommand ExportCommand { get; }
    public ICommand ExcludeSsidCommand { get; }
    public ICommand ExcludeIPsCommand { get; }
    public ICommand AddPinCommand { get; }
    public ICommand DeletePinCommand { get; }
    public ICommand EditConnectionNameCommand { get; }
    public ICommand ExportAllCommand { get; }
    public ICommand MultiDeleteCommand { get; }

    public ConnectionContextMenuControlVm(IConnectionHandler connectionHandler,
                                          HomePageStoreContextWrapper homePageStoreContextWrapper,
                                          HomePageStateContextWrapper homePageStateContextWrapper,
                                          HomePageSelectedContextWrapper homePageSelectedContextWrapper,
                                          HomePageContextMenuCommandContextWrapper commands)
    {
        _connectionHandler = connectionHandler;
        _applicationStore = homePageStoreContextWrapper.ApplicationStore;
        _homePageState = homePageStateContextWrapper.HomePageState;
        _openErrorModalNavigator = homePageStateContextWrapper.OpenErrorModalNavigator;
        ConnectionObject = homePageSelectedContextWrapper.ConnectionObject;

        var owner = homePageSelectedContextWrapper.VmBase;
        var connectionObject = homePageSelectedContextWrapper.ConnectionObject;

        ConnectCommand = commands.ConnectCommand(owner, connectionObject, ExceptionCallback);
        DisconnectCommand = commands.DisconnectCommand(owner, connectionObject, ExceptionCallback);
        EditCredentialsCommand = commands.EditCredentialsCommand(owner, connectionObject, ExceptionCallback);
        DeleteCredentialsCommand = commands.DeleteCredentialsCommand(owner, connectionObject, ExceptionCallback);
        ShowDetailsCommand = commands.ShowDetailsCommand(owner, connectionObject, ExceptionCallback);
        DeleteCommand = commands.DeleteCommand(owner, connectionObject, ExceptionCallback);
        NavigateDiagnosisCommand = commands.NavigateDiagnosisCommand(connectionObject, ExceptionCallback);
        NavigateEditCommand = commands.NavigateEditCommand(connectionObject, ExceptionCallback);
        LogPageNavigatorCommand = commands.LogPageNavigatorCommand();
        ExportCommand = commands.ExportCommand(connectionObject, ExceptionCallback);
        ExcludeSsidCommand = commands.ExcludeSsidCommand(connectionObject, ExceptionCallback);
        ExcludeIPsCommand = commands.ExcludeIPsCommand(connectionObject, ExceptionCallback);
        AddPinCommand = commands.AddPinCommand(owner, connectionObject, ExceptionCallback);
        DeletePinCommand = commands.DeletePinCommand(owner, connectionObject, ExceptionCallback);
        EditConnectionNameCommand = commands.EditConnectionNameCommand(owner, connectionObject, ExceptionCallback);
        ExportAllCommand = commands.ExportAllCommand();
        MultiDeleteCommand = commands.MultiDeleteCommand();
    }

    private async void ExceptionCallback(Exception ex)
    {
        await _homePageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);
        _openErrorModalNavigator.Navigate();
    }
}
