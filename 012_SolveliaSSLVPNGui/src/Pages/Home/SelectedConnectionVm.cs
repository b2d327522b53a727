using System;
using System.Threading.Tasks;
using System.Windows.Input;

using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.HomePageContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Models;
using Status = Solvelia.SSLVPN.Enumerations.Connection.ConnectionStatus;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

/// <summary>
/// The selected connection on the home page: its name and status, connect or disconnect, its
/// context menu, and collapsing or expanding the window.
/// </summary>
internal class SelectedConnectionVm : VmBase
{
    private readonly IConnectionStore _connectionStore;
    private readonly ApplicationStore _applicationStore;
    private readonly HomePageState _homePageState;
    private readonly INavigator _openErrorModalNavigator;
    private readonly Func<ConnectionObject, VmBase, ConnectionContextMenuControlVm> _createContextMenu;
    private VmBase? _contextMenuContent;

    public ConnectionObject? ConnectionObject => _connectionStore.SelectedConnection;

    public Connection? Connection => ConnectionObject?.Connection;

    public bool HasConnection => Connection != null;

    public string ConnectionName => Connection?.Name ?? string.Empty;

    public bool IsConnected => Connection?.Status == Status.Connected;

    public bool IsConnecting => Connection?.Status == Status.Connecting;

    public bool IsDisconnected => !IsConnected && !IsConnecting;

    public string ConnectionStatus =>
        Connection?.Status switch
        {
            null => string.Empty,
            Status.Connecting => "Connecting".GetString(),
            Status.Connected => "Connected".GetString(),
            Status.Disconnected => "Disconnected".GetString(),
            _ => "Failed".GetString(),
        };

    public bool IsCollapsed => _applicationStore.IsCollapsed;

    public VmBase? ContextMenuContent => _contextMenuContent;

    public ICommand ConnectCommand { get; }
    public ICommand DisconnectCommand { get; }
    public ICommand CollapseCommand { get; }
    public ICommand ExpandCommand { get; }

    public SelectedConnectionVm(HomePageStoreContextWrapper homePageStoreContextWrapper,
                                HomePageStateContextWrapper homePageStateContextWrapper,
                                Func<ConnectionObject, VmBase, ConnectionContextMenuControlVm> createContextMenu,
                                HomePageCommandContextWrapper homePageCommandContextWrapper)
    {
        _connectionStore = homePageStoreContextWrapper.ConnectionStore;
        _applicationStore = homePageStoreContextWrapper.ApplicationStore;
        _homePageState = homePageStateContextWrapper.HomePageState;
        _openErrorModalNavigator = homePageStateContextWrapper.OpenErrorModalNavigator;
        _createContextMenu = createContextMenu;

        ConnectCommand = homePageCommandContextWrapper.ConnectCommand(this, ExceptionCallback);
        DisconnectCommand = homePageCommandContextWrapper.DisconnectCommand(this, ExceptionCallback);
        CollapseCommand = homePageCommandContextWrapper.CollapseCommand(this, ExceptionCallback);
        ExpandCommand = homePageCommandContextWrapper.ExpandCommand(this, ExceptionCallback);

        SetContextMenu();
        RegisterEvents();
    }

    private void RegisterEvents()
    {
        _connectionStore.SelectedConnectionChanged += OnSelectedConnectionChanged;
        _connectionStore.ConnectionChanged += OnConnectionChanged;
        _connectionStore.ConnectionUpdated += OnConnectionChanged;
    }

    private void UnregisterEvents()
    {
        _connectionStore.SelectedConnectionChanged -= OnSelectedConnectionChanged;
        _connectionStore.ConnectionChanged -= OnConnectionChanged;
        _connectionStore.ConnectionUpdated -= OnConnectionChanged;
    }

    /// <summary>
    /// The context menu belongs to one connection, so it is built again for a new selection.
    /// </summary>
    private void SetContextMenu()
    {
        _contextMenuContent?.Dispose();
        _contextMenuContent = ConnectionObject is null ? null : _createContextMenu(ConnectionObject, this);
        OnPropertyChanged(nameof(ContextMenuContent));
    }

    private void OnSelectedConnectionChanged()
    {
        SetContextMenu();
        RaiseConnectionChanged();
    }

    private Task OnConnectionChanged(ConnectionObject connectionObject)
    {
        if (ConnectionObject?.Id is not null && ConnectionObject.Id.Equals(connectionObject.Id, StringComparison.Ordinal))
        {
            RaiseConnectionChanged();
        }

        return Task.CompletedTask;
    }

    private void RaiseConnectionChanged()
    {
        OnPropertyChanged(nameof(ConnectionObject));
        OnPropertyChanged(nameof(Connection));
        OnPropertyChanged(nameof(HasConnection));
        OnPropertyChanged(nameof(ConnectionName));
        OnPropertyChanged(nameof(ConnectionStatus));
        OnPropertyChanged(nameof(IsConnected));
        OnPropertyChanged(nameof(IsConnecting));
        OnPropertyChanged(nameof(IsDisconnected));
    }

    private async void ExceptionCallback(Exception ex)
    {
        await _homePageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);
        _openErrorModalNavigator.Navigate();
    }

    public override void Dispose()
    {
        UnregisterEvents();
        _contextMenuContent?.Dispose();
        base.Dispose();
    }
}
