using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.HomePageContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

/// <summary>
/// The connection list of the home page, filtered by the search text; without any connection it
/// shows the empty control that leads to the import.
/// </summary>
internal class ConnectionsScrollViewerControlVm : VmBase
{
    private readonly IConnectionStore _connectionStore;
    private readonly HomePageState _homePageState;
    private readonly INavigator _openErrorModalNavigator;
    private readonly Func<ConnectionObject, ConnectionItemControlVm> _createConnectionItemControlVm;

    public ObservableCollection<ConnectionItemControlVm> Items { get; } = new();

    public EmptyConnectionControlVm EmptyConnectionControlVm { get; }

    public bool HasConnections => _connectionStore.Connections.Any();

    private string _searchText = string.Empty;
    public string SearchText
    {
        get => _searchText;
        set
        {
            _searchText = value ?? string.Empty;
            OnPropertyChanged();
        }
    }

    public ICommand SearchCommand { get; }

    public ConnectionsScrollViewerControlVm(HomePageStoreContextWrapper homePageStoreContextWrapper,
                                            HomePageStateContextWrapper homePageStateContextWrapper,
                                            EmptyConnectionControlVm emptyConnectionControlVm,
                                            Func<ConnectionObject, ConnectionItemControlVm> createConnectionItemControlVm,
                                            CreateCommand<ConnectionsScrollViewerControlVm> createSearchCommand)
    {
        _connectionStore = homePageStoreContextWrapper.ConnectionStore;
        _homePageState = homePageStateContextWrapper.HomePageState;
        _openErrorModalNavigator = homePageStateContextWrapper.OpenErrorModalNavigator;
        EmptyConnectionControlVm = emptyConnectionControlVm;
        _createConnectionItemControlVm = createConnectionItemControlVm;

        SearchCommand = createSearchCommand(this, ExceptionCallback);

        SearchConnections();
        _connectionStore.Connections.CollectionChanged += OnConnectionsChanged;
    }

    /// <summary>
    /// Rebuilds the items from the connections whose name contains the search text, ignoring case.
    /// </summary>
    public void SearchConnections()
    {
        ClearItems();

        foreach (var connectionObject in _connectionStore.Connections
                     .Where(connectionObject => connectionObject.Connection?.Name.Contains(SearchText, StringComparison.OrdinalIgnoreCase) == true))
        {
            Items.Add(_createConnectionItemControlVm(connectionObject));
        }

        OnPropertyChanged(nameof(HasConnections));
    }

    private void OnConnectionsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        SearchConnections();
    }

    private void ClearItems()
    {
        foreach (var item in Items)
        {
            item.Dispose();
        }

        Items.Clear();
    }

    private async void ExceptionCallback(Exception ex)
    {
        await _homePageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);
        _openErrorModalNavigator.Navigate();
    }

    public override void Dispose()
    {
        _connectionStore.Connections.CollectionChanged -= OnConnectionsChanged;
        ClearItems();
        EmptyConnectionControlVm.Dispose();
        base.Dispose();
    }
}
