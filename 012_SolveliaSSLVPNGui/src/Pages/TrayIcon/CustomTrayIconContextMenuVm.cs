/*
 * Drives the tray icon's custom context menu by choosing which buttons appear (show or hide
 * window, connect or disconnect) and how tall the menu is. The constructor builds the show, hide
 * and close commands once from the factory delegates in the wrapper. It then derives the connect
 * or disconnect command from the store's selected connection, sets the height, and subscribes to
 * connection and window-visibility events. Each connection event rebuilds the command and raises
 * change notifications, which also recompute the height. Command failures go to ExceptionCallback,
 * which brings the main window back and navigates to an error state, and Dispose detaches the
 * handlers.
 */
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.TrayIconContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Models;
using System;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Solvelia.SSLVPN.Gui.Pages.TrayIcon
{
    public class CustomTrayIconContextMenuVm : VmBase
    {
        /// <summary>
        /// UpdateWindowsHeight picks MAX_HEIGHT when the connect or disconnect row is visible and
        /// MIN_HEIGHT otherwise.
        /// </summary>
        private const int MAX_HEIGHT = 96;
        private const int MIN_HEIGHT = 66;
        private readonly CreateCommand<CustomTrayIconContextMenuVm, ConnectionObject> _createConnectCommand;
        private readonly CreateCommand<CustomTrayIconContextMenuVm, ConnectionObject> _createDisconnectCommand;
        private readonly CreateCommand<CustomTrayIconContextMenuVm> _createShowCommand;
        private readonly CreateCommand<CustomTrayIconContextMenuVm> _createHideCommand;
        private readonly CreateCommand<CustomTrayIconContextMenuVm> _createCloseCommand;
        private readonly IConnectionStore _connectionsStore;
        private readonly ApplicationStore _applicationStore;
        private readonly INavigator _navigator;
        private readonly HomePageState _navigatiorState;

        internal CustomTrayIconContextMenuVm(TrayIconCommandContextWrapper trayIconCommandContextWrapper, IConnectionStore connectionsStore, ApplicationStore applicationStore, INavigator navigator, HomePageState state)
        {
            _createShowCommand = trayIconCommandContextWrapper.ShowCommand;
            _createHideCommand = trayIconCommandContextWrapper.HideCommand;
            _createCloseCommand = trayIconCommandContextWrapper.CloseCommand;
            _createConnectCommand = trayIconCommandContextWrapper.ConnectCommand;
            _createDisconnectCommand = trayIconCommandContextWrapper.DisconnectCommand;
            _navigator = navigator;
            _navigatiorState = state;

            _connectionsStore = connectionsStore;
            _applicationStore = applicationStore;
            HideCommand = _createHideCommand(this, ExceptionCallback);
            ShowCommand = _createShowCommand(this, ExceptionCallback);
            CloseCommand = _createCloseCommand(this, ExceptionCallback);

            // UpdateCommands must run before UpdateWindowsHeight, because it sets _isConnected,
            // which the visibility getters read when the height is chosen.
            UpdateCommands();
            UpdateWindowsHeight();
            RegisterEvents();
        }
        private int _trayMenuHeight = MIN_HEIGHT;

        public int TrayMenuHeight
        {
            get => _trayMenuHeight;
            // The setter raises no change notification; UpdateWindowsHeight writes the field
            // directly and raises it.
            set
            {
                _trayMenuHeight = value;
            }
        }

        /// <summary>
        /// These values are recomputed on every read, so bindings refresh only when
        /// PropertiesChanged raises notifications for them.
        /// </summary>
        public Visibility ConnectVisibility { get => GetConnectButtonVisibility(); }
        public Visibility DisconnectVisibility { get => GetDisconnectButtonVisibility(); }
        /// <summary>
        /// Show and Hide are mutually exclusive and read the store on each access;
        /// OnMainWindowVisibilityChanged raises their notifications.
        /// </summary>
        public Visibility ShowVisibility => _applicationStore.WindowIsVisible ? Visibility.Collapsed : Visibility.Visible;

        public Visibility HideVisibility => _applicationStore.WindowIsVisible ? Visibility.Visible : Visibility.Collapsed;

        public ICommand ShowCommand { get; }
        public ICommand HideCommand { get; }
        /// <summary>
        /// Each call to GetConnectDisconnectCommand replaces one of these two properties with a new
        /// command, and the other keeps its previous value.
        /// </summary>
        public ICommand? ConnectCommand { get; set; }
        public ICommand? DisconnectCommand { get; set; }
        public ICommand CloseCommand { get; }

        /// <summary>
        /// Set to true when the selected connection is Connected or Connecting; it keeps its last
        /// value while no connection is selected.
        /// </summary>
        private bool _isConnected;

        public Action? CommandExecutedAction;

        /// <summary>
        /// If the main window is hidden, it is uncollapsed and expanded first, so the error page
        /// set by SetErrorAsync is shown to the user.
        /// </summary>
        private async void ExceptionCallback(Exception ex)
        {
            if (!_applicationStore.WindowIsVisible)
            {

                await _applicationStore.SetCollapsedStateAsync(false);
                await _applicationStore.ExpandApplicationAsync();
            }

            await _navigatiorState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);
            _navigator.Navigate();
        }

        /// <summary>
        /// UnregisterEvents must remove each of these subscriptions, or the stores keep references
        /// to this view model after Dispose.
        /// </summary>
        private void RegisterEvents()
        {
            _connectionsStore.ConnectionChanged += OnConnectionChanged;
            _connectionsStore.Connections.CollectionChanged += OnConnectionCollectionChanged;
            _connectionsStore.SelectedConnectionChanged += OnSelectedConnectionChanged;
            _applicationStore.MainWindowVisibilityChanged += OnMainWindowVisibilityChanged;
        }

        private void UnregisterEvents()
        {
            _connectionsStore.ConnectionChanged -= OnConnectionChanged;
            _connectionsStore.Connections.CollectionChanged -= OnConnectionCollectionChanged;
            _connectionsStore.SelectedConnectionChanged -= OnSelectedConnectionChanged;
            _applicationStore.MainWindowVisibilityChanged -= OnMainWindowVisibilityChanged;
        }

        /// <summary>
        /// The store's handler type returns a Task, but all of the work here is synchronous, so a
        /// completed task is returned.
        /// </summary>
        private Task OnConnectionChanged(ConnectionObject e)
        {
            UpdateCommands();
            PropertiesChanged();
            return Task.CompletedTask;
        }

        private void OnMainWindowVisibilityChanged()
        {
            OnPropertyChanged(nameof(ShowVisibility));
            OnPropertyChanged(nameof(HideVisibility));
        }

        private void OnSelectedConnectionChanged()
        {
            UpdateCommands();
            PropertiesChanged();
        }

        /// <summary>
        /// The number of connections matters because the connect and disconnect buttons appear only
        /// when exactly one connection exists.
        /// </summary>
        private void OnConnectionCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateCommands();
            PropertiesChanged();
        }

        /// <summary>
        /// Example: one connection that is not connected gives Visible, while two connections give
        /// Collapsed whatever the status.
        /// </summary>
        private Visibility GetConnectButtonVisibility() => _isConnected == false && _connectionsStore.Connections.Count == 1 ? Visibility.Visible : Visibility.Collapsed;

        private Visibility GetDisconnectButtonVisibility() => _isConnected == true && _connectionsStore.Connections.Count == 1 ? Visibility.Visible : Visibility.Collapsed;


        /// <summary>
        /// The height is recalculated after the notifications and reads the visibilities as they
        /// stand now.
        /// </summary>
        private void PropertiesChanged()
        {
            OnPropertyChanged(nameof(DisconnectCommand));
            OnPropertyChanged(nameof(ConnectCommand));
            OnPropertyChanged(nameof(ConnectVisibility));
            OnPropertyChanged(nameof(DisconnectVisibility));
            UpdateWindowsHeight();
        }

        /// <summary>
        /// Connecting counts as connected, so disconnect is offered during an attempt; Disconnected
        /// or any other status produces a connect command bound to this connection.
        /// </summary>
        private void GetConnectDisconnectCommand(ConnectionObject connectionObject)
        {
            if (connectionObject.Connection.Status != SSLVPN.Enumerations.Connection.ConnectionStatus.Connected && connectionObject.Connection.Status != SSLVPN.Enumerations.Connection.ConnectionStatus.Connecting)
            {
                _isConnected = false;
                ConnectCommand = _createConnectCommand(this, connectionObject, ExceptionCallback);
            }
            else
            {
                _isConnected = true;
                DisconnectCommand = _createDisconnectCommand(this, connectionObject, ExceptionCallback);
            }
        }
        
        /// <summary>
        /// With no selection, neither the commands nor _isConnected change.
        /// </summary>
        private void UpdateCommands()
        {
            if (_connectionsStore.SelectedConnection is not null)
            {
                GetConnectDisconnectCommand(_connectionsStore.SelectedConnection);
            }
        }

        /// <summary>
        /// Example: one disconnected connection makes ConnectVisibility Visible, giving 96; zero
        /// connections, or two or more, give 66.
        /// </summary>
        private void UpdateWindowsHeight()
        {
            if (ConnectVisibility == Visibility.Visible || DisconnectVisibility == Visibility.Visible)
            {
                _trayMenuHeight = MAX_HEIGHT;
            }
            else
            {
                _trayMenuHeight = MIN_HEIGHT;
            }

            OnPropertyChanged(nameof(TrayMenuHeight));
        }

        /// <summary>
        /// Handlers are detached before base.Dispose so that store events no longer reach this
        /// instance.
        /// </summary>
        public override void Dispose()
        {
            UnregisterEvents();
            ConnectCommand = null;
            DisconnectCommand = null;
            base.Dispose();
        }
    }
}
