using System.Windows.Input;

using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.HomePageContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

/// <summary>
/// Home page: the selected connection on top, the connection list or the details of one
/// connection below, and the modals of the home page over both.
/// </summary>
internal class HomePageVm : VmBase
{
    private readonly IConnectionStore _connectionStore;
    private readonly ApplicationStore _applicationStore;
    private readonly HomePageState _homePageState;
    private readonly IParameterNavigator<ConnectionObject> _connectionsDetailsNavigator;

    public VmBase SelectedConnectionVm => _homePageState.SelectedConnectionVm;

    public VmBase ConnectionsContentVm => _homePageState.ConnectionsContentVm;

    public VmBase? CurrentModalVm => _homePageState.CurrentModal;

    public bool IsModalOpen => _homePageState.CurrentModal != null;

    public bool IsCollapsed => _applicationStore.IsCollapsed;

    public ICommand OpenPrivacyPolicyCommand { get; }

    public HomePageVm(HomePageStoreContextWrapper homePageStoreContextWrapper,
                      HomePageStateContextWrapper homePageStateContextWrapper,
                      INavigator selectedConnectionNavigator,
                      INavigator connectionsCollectionNavigator,
                      IParameterNavigator<ConnectionObject> connectionsDetailsNavigator,
                      CreateCommand createOpenPrivacyPolicyCommand)
    {
        _connectionStore = homePageStoreContextWrapper.ConnectionStore;
        _applicationStore = homePageStoreContextWrapper.ApplicationStore;
        _homePageState = homePageStateContextWrapper.HomePageState;
        _connectionsDetailsNavigator = connectionsDetailsNavigator;

        OpenPrivacyPolicyCommand = createOpenPrivacyPolicyCommand();

        // A new home page starts with the selected connection and the list; subscribing after
        // navigating keeps these first changes out of the notifications.
        selectedConnectionNavigator.Navigate();
        connectionsCollectionNavigator.Navigate();

        RegisterEvents();
    }

    private void RegisterEvents()
    {
        _homePageState.ConnectionsContentVmChanged += OnConnectionsContentVmChanged;
        _homePageState.CurrentModalChanged += OnCurrentModalChanged;
        _connectionStore.SelectedConnectionChanged += OnSelectedConnectionChanged;
    }

    private void UnregisterEvents()
    {
        _homePageState.ConnectionsContentVmChanged -= OnConnectionsContentVmChanged;
        _homePageState.CurrentModalChanged -= OnCurrentModalChanged;
        _connectionStore.SelectedConnectionChanged -= OnSelectedConnectionChanged;
    }

    private void OnConnectionsContentVmChanged()
    {
        OnPropertyChanged(nameof(ConnectionsContentVm));
    }

    private void OnCurrentModalChanged()
    {
        OnPropertyChanged(nameof(CurrentModalVm));
        OnPropertyChanged(nameof(IsModalOpen));
    }

    /// <summary>
    /// While details are shown they follow the selection.
    /// </summary>
    private void OnSelectedConnectionChanged()
    {
        if (_homePageState.ConnectionsContentVm is ConnectionDetailsControlVm && _connectionStore.SelectedConnection is not null)
        {
            _connectionsDetailsNavigator.Navigate(_connectionStore.SelectedConnection);
        }
    }

    public override void Dispose()
    {
        UnregisterEvents();
        base.Dispose();
    }
}
