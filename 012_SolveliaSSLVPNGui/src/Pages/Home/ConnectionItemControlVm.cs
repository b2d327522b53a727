/*
 * Backs one connection entry in a list: it exposes the connection's name, its status as localized
 * text, whether it is selected, and a context-menu view model. The constructor subscribes to the
 * shared connection store. Change and update events replace the held connection object when the
 * ids match, and selection-change events re-raise IsSelected. Selection lives in the store, so
 * each item works out IsSelected by comparing its id with the store's selected connection. Dispose
 * detaches these handlers so the store no longer holds this instance.
 */
using System;
using System.Threading.Tasks;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Extensions;
using Status = Solvelia.SSLVPN.Enumerations.Connection.ConnectionStatus;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

internal class ConnectionItemControlVm : VmBase
{
    private readonly IConnectionStore   _connectionsStore;
    private          ConnectionObject _connectionObject;

    public ConnectionObject ConnectionObject
    {
        get => _connectionObject;
        // ConnectionName and ConnectionStatus are computed from the object, so replacing it raises
        // notifications for them too.
        set
        {
            _connectionObject = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(ConnectionName));
            OnPropertyChanged(nameof(ConnectionStatus));
        }
    }

    public VmBase ContextMenuContent { get; }

    public string ConnectionName => ConnectionObject.Connection.Name;

    public bool IsSelected
    {
        // An ordinal id match is required. With no selected connection, the null result falls
        // through to false.
        get => _connectionsStore.SelectedConnection?.Id
                   .Equals(ConnectionObject?.Id, StringComparison.Ordinal) ??
               false;
        // The assigned value is ignored, so even setting false makes this item the store's
        // selection.
        set
        {
            _connectionsStore.SelectedConnection = ConnectionObject;
            OnPropertyChanged(nameof(IsSelected));
        }
    }

    /// <summary>
    /// A null ConnectionObject, or any status other than the three listed, matches the discard and
    /// shows the Failed text.
    /// </summary>
    public object ConnectionStatus =>
        ConnectionObject?.Connection.Status switch
        {
            Status.Connecting   => "Connecting".GetString(),
            Status.Connected    => "Connected".GetString(),
            Status.Disconnected => "Disconnected".GetString(),
            _                   => "Failed".GetString(),
        };

    public ConnectionItemControlVm(IConnectionStore connectionsStore,
        ConnectionObject connectionObject,
        Func<ConnectionObject, VmBase, ConnectionContextMenuControlVm>
            contextMenuControl)
    {
        _connectionsStore = connectionsStore;

        _connectionObject = connectionObject;

        // Passes this instance so the context menu knows which item owns it.
        ContextMenuContent =
            contextMenuControl.Invoke(connectionObject, this);

        RegisterEvents();
    }

    private void RegisterEvents()
    {
        _connectionsStore.ConnectionChanged += OnConnectionChanged;
        _connectionsStore.ConnectionUpdated += OnConnectionChanged;
        _connectionsStore.SelectedConnectionChanged +=
            OnSelectedConnectionChanged;
    }

    private void UnregisterEvents()
    {
        _connectionsStore.ConnectionChanged -= OnConnectionChanged;
        _connectionsStore.ConnectionUpdated -= OnConnectionChanged;
        _connectionsStore.SelectedConnectionChanged -=
            OnSelectedConnectionChanged;
    }

    private void OnSelectedConnectionChanged()
    {
        OnPropertyChanged(nameof(IsSelected));
    }

    /// <summary>
    /// Both store events share this handler, and events for other ids are ignored. Assigning
    /// through the property raises the change notifications. The credential flags are then derived,
    /// so a null or empty value gives false.
    /// </summary>
    private Task OnConnectionChanged(ConnectionObject connectionObject)
    {
        if (!connectionObject.Id.Equals(ConnectionObject.Id, StringComparison.Ordinal))
        {
            return Task.CompletedTask;
        }

        ConnectionObject = connectionObject;

        ConnectionObject.Connection.HasUserName = connectionObject.Connection.UserName?.Length > 0;
        ConnectionObject.Connection.HasUserPass = connectionObject.Connection.UserPass?.Length > 0;

        return Task.CompletedTask;
    }

    public override void Dispose()
    {
        UnregisterEvents();
        base.Dispose();
    }
}
