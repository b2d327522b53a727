/*
 * Keeps the in-memory list of VPN connections, the selected entry, and an order in which
 * connections that were connected or attempted sit at the top, most recent first, followed by the
 * rest sorted by name. Status reports enter through UpdateConnectionStatusAsync, which updates the
 * matching entry, moves it to the top on connect and raises events. Add, update and remove calls
 * keep the selection and the attempted group in step with the main list. Both collections are
 * shared by every method, and a non-empty initialization or Dispose clears them. AsyncAction
 * events are awaited through helpers that skip them when nothing is attached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Delegates;
using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Core.Extensions;
using Solvelia.SSLVPN.Enumerations.Connection;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.Core.Stores;
public class ConnectionStore : IConnectionStore, IDisposable
{
    /// <summary>
    /// Order matters here: index 0 receives entries moved to the top, and selection falls back to
    /// the first item.
    /// </summary>
    private readonly ObservableCollection<ConnectionObject> _connections = new();
    /// <summary>
    /// Entries moved to the top, most recent at index 0; GetNewOrderIndex puts this group ahead of
    /// the name-sorted rest, and removals from the main list also remove from here.
    /// </summary>
    private readonly Collection<ConnectionObject> _connectAttemtedConnections = new();
    /// <summary>
    /// Starts as null despite the non-nullable type, so callers can see null before the first load.
    /// </summary>
    private ConnectionObject _selectedConnection = null!;

    public event Action? SelectedConnectionChanged;
    public event Action<ConnectionObject>? OTPChallenge;
    public event Action<ConnectionObject>? ChallengeFailed;
    public event AsyncAction? ConnectionsLoaded;
    public event AsyncAction<ConnectionObject>? ConnectionChanged;
    public event AsyncAction<ConnectionObject>? ConnectionAdded;
    public event AsyncAction<ConnectionObject>? ConnectionUpdated;
    public event Action<ConnectionObject>? ConnectionConnected;
    public event Action<ConnectionObject>? ConnectionDisconnected;
    public event AsyncAction<ConnectionObject>? ConnectionRenamed;
    public event AsyncAction<string>? AscHandshakeProgress;
    public event Action<int>? FailedSystemConnectionDeletions;
    public event Action<int>? WaitForFailedSystemConnectionDeletions;
    public event Action<List<string>>? MigratedConnectionsLoaded;

    /// <summary>
    /// Recomputed on every read by scanning the whole list.
    /// </summary>
    public int ConnectionsInProgressCount => GetConnectionInProgressCount();

    public bool Initialized { get; set; } = false;

    public ObservableCollection<ConnectionObject> Connections
    {
        get { return _connections; }
    }

    public ConnectionObject SelectedConnection
    {
        get { return _selectedConnection; }
        set
        {
            _selectedConnection = value;
            // Fires on every assignment, including assigning the same object or null.
            SelectedConnectionChanged?.Invoke();
        }
    }

    private async Task InvokeConnectionChangedAsync(ConnectionObject connectionObject)
    {
        if (ConnectionChanged is not null)
        {
            await ConnectionChanged(connectionObject);
        }
    }

    private async Task InvokeConnectionAddedAsync(ConnectionObject connectionObject)
    {
        if (ConnectionAdded is not null)
        {
            await ConnectionAdded(connectionObject);
        }
    }

    private async Task InvokeConnectionUpdatedAsync(ConnectionObject connectionObject)
    {
        if (ConnectionUpdated is not null)
        {
            await ConnectionUpdated(connectionObject);
        }
    }

    /// <summary>
    /// Empty input returns before clearing, so the previous list and selection stay as they were.
    /// </summary>
    private Task InitializeConnectionsAsync(IEnumerable<Connection> connections)
    {
        if (!connections.Any())
        {
            return Task.CompletedTask;
        }
        
        _connections.Clear();
        _connectAttemtedConnections.Clear();
        // The list is rebuilt purely by name here. The moved-to-top group is reset along with it,
        // so no entries from an earlier load remain in it.
        foreach (Connection connection in new List<Connection>(connections).OrderBy(x => x.Name))
        {
            _connections.Add(new ConnectionObject(new NetworkDevice(), connection));
        }
        // First() cannot throw here because the empty case returned above.
        SelectedConnection = _connections.First();
        return Task.CompletedTask;
    }

    /// <summary>
    /// With two or more entries a newly added connection leaves the selection alone unless its Id
    /// equals the selected one's, in which case the new object becomes selected.
    /// </summary>
    private Task UpdateSelectedConnectionAsync(ConnectionObject connectionObject)
    {
        if (Connections.Count == 0)
        {
            SelectedConnection = null!;
        }
        else if (Connections.Count == 1)
        {
            SelectedConnection = _connections.First();
        }
        else if (connectionObject.Id.Equals(SelectedConnection?.Id, StringComparison.Ordinal))
        {
            SelectedConnection = connectionObject;
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Only a removal of the selected Id moves the selection, and then it falls back to whatever is
    /// now at index 0.
    /// </summary>
    private void UpdateSelectedConnectionByRemove(string connectionId)
    {
        if (Connections.Count == 0)
        {
            SelectedConnection = null!;
            return;
        }
        if (connectionId.Equals(SelectedConnection?.Id, StringComparison.Ordinal))
        {
            SelectedConnection = _connections.First();
        }
    }

    /// <summary>
    /// Matches on Connection.Id with ordinal comparison; -1 means not found, and any exception
    /// during the lookup is also reported as -1.
    /// </summary>
    private int GetIndex(string connectionId)
    {
        try
        {
            ConnectionObject? connectionObject = _connections.FirstOrDefault(item => item.Connection.Id.Equals(connectionId, StringComparison.Ordinal));
            if (connectionObject is not null)
            {
                return _connections.IndexOf(connectionObject);
            }
            return -1;
        }
        catch (Exception)
        {
            return -1;
        }
    }

    /// <summary>
    /// Any exception during the scan is reported as a count of 0.
    /// </summary>
    private int GetConnectionInProgressCount()
    {
        try
        {
            return _connections.Where(connection => connection.Connection.HasActiveStatus()).Count();
        }
        catch (Exception)
        {
            return 0;
        }
    }

    /// <summary>
    /// The given object and the selected object may be the same instance; both are stamped with the
    /// current local time when their ids match.
    /// </summary>
    private void UpdateConnectionTime(VpnConnectionStatusArgs args, ConnectionObject connectionObject)
    {
        connectionObject.ConnectionStart = DateTime.Now;
        if (args.Id.Equals(SelectedConnection?.Id, StringComparison.Ordinal))
        {
            SelectedConnection!.ConnectionStart = DateTime.Now;
        }
    }

    /// <summary>
    /// Mirrors status, context and last error text onto the selected entry when it has the same Id,
    /// so views bound to SelectedConnection see the change.
    /// </summary>
    private void UpdateConnectionContext(VpnConnectionStatusArgs args, ConnectionObject connectionObject)
    {
        connectionObject.Connection.Status = args.Status;
        connectionObject.Connection.Context = args.Context;
        connectionObject.LastMessage = args.Context.LastErrorText;
        if (args.Id.Equals(SelectedConnection?.Id, StringComparison.Ordinal))
        {
            SelectedConnection!.Connection.Status = args.Status;
            SelectedConnection.Connection.Context = args.Context;
            SelectedConnection.LastMessage = args.Context.LastErrorText;
        }
    }

    /// <summary>
    /// On Connected the adapter is given the VPN info and a callback that raises ConnectionChanged,
    /// the start time is recorded, the entry moves to the top and ConnectionConnected fires. On the
    /// listed end states the adapter is disposed and ConnectionDisconnected fires. Every status
    /// then updates the context and raises ConnectionChanged.
    /// </summary>
    public async Task UpdateConnectionStatusAsync(VpnConnectionStatusArgs args, ConnectionObject connectionObject)
    {
        if (args.Status == ConnectionStatus.Connected)
        {
            connectionObject.Adapter.InitializeAsync(args.VpnInfo, () => InvokeConnectionChangedAsync(connectionObject));
            UpdateConnectionTime(args, connectionObject);
            // Throws ArgumentOutOfRangeException when args.Id is not in the list, so
            // ConnectionConnected and the later steps are then skipped.
            await MoveConnectionToTopAsync(args.Id);
            ConnectionConnected?.Invoke(connectionObject);
        }
        if (args.Status == ConnectionStatus.Disconnected || args.Status == ConnectionStatus.Disconnected ||
            args.Status == ConnectionStatus.AuthFailed || args.Status == ConnectionStatus.AuthFailed || 
            args.Status == ConnectionStatus.Failed || args.Status == ConnectionStatus.OptionsValidationFailed)
        {
            await connectionObject.Adapter.DisposeAsync();
            ConnectionDisconnected?.Invoke(connectionObject);
        }
        UpdateConnectionContext(args, connectionObject);
        await InvokeConnectionChangedAsync(connectionObject);
    }

    /// <summary>
    /// Example: list [A,B,C] with C connecting becomes [C,A,B] and the attempted group becomes [C].
    /// An entry already at index 0 returns early and is not added to the group.
    /// </summary>
    private Task MoveConnectionToTopAsync(string connectionId)
    {
        int index = GetIndex(connectionId);
        // An unknown Id throws instead of silently doing nothing.
        ArgumentOutOfRangeException.ThrowIfNegative(index);
        if (index == 0)
        {
            return Task.CompletedTask;
        }
        _connections.Move(index, 0);
        AddToConnectAttemptedConnections(_connections[0]);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Keeps each entry at most once: group [C,A] after attempting A becomes [A,C].
    /// </summary>
    private void AddToConnectAttemptedConnections(ConnectionObject connectionObject)
    {
        if (_connectAttemtedConnections.Contains(connectionObject))
        {
            _connectAttemtedConnections.Remove(connectionObject);
            _connectAttemtedConnections.Insert(0, connectionObject);
        }
        else
        {
            _connectAttemtedConnections.Insert(0, connectionObject);
        }
    }

    public async Task IntializeConnectionsAsync(IEnumerable<Connection> connections)
    {
        // Null is ignored here; empty input is ignored by the private initializer.
        if (connections is null)
        {
            return;
        }
        await InitializeConnectionsAsync(connections);
    }

    public async Task AddConnectionAsync(Connection connection)
    {
        ConnectionObject connectionObject = new(new NetworkDevice(), connection);
        // -1 is returned only for an empty list, in which case the entry is appended.
        int index = GetNewOrderIndex(connectionObject);
        if (index < 0)
        {
            _connections.Add(connectionObject);
        }
        else
        {
            _connections.Insert(index, connectionObject);
        }
        await UpdateSelectedConnectionAsync(connectionObject);
        await InvokeConnectionAddedAsync(connectionObject);
    }

    /// <summary>
    /// Builds the target order as the attempted group followed by all other entries plus the new
    /// one sorted by Connection.Name, then returns the new entry's position. Example: group [C],
    /// others A and D, adding B: sorted [A,B,D], combined [C,A,B,D], result 2. OrderBy on strings
    /// uses the default comparer, which is culture-sensitive, unlike the ordinal Id matches
    /// elsewhere.
    /// </summary>
    private int GetNewOrderIndex(ConnectionObject connectionObject)
    {
        if (_connections.Count == 0)
        {
            return -1;
        }
        var allConnections = new List<ConnectionObject> { connectionObject };
        allConnections.AddRange(_connections.Where(con => !_connectAttemtedConnections.Contains(con)));
        var orderedConnections = allConnections.OrderBy(x => x.Connection.Name).ToList();
        var newList = new List<ConnectionObject>(_connectAttemtedConnections);
        newList.AddRange(orderedConnections);
        return newList.IndexOf(connectionObject);
    }

    /// <summary>
    /// Applies the same ordering rule as AddConnectionAsync to an entry already in the list, so a
    /// renamed entry outside the attempted group moves to its sorted place.
    /// </summary>
    private void ReinsertConnection(ConnectionObject connectionObject)
    {
        int oldIndex = GetIndex(connectionObject.Id);
        int newIndex = GetNewOrderIndex(connectionObject);
        Connections.Move(oldIndex, newIndex);
    }

    public async Task UpdateConnectionAsync(Connection connection)
    {
        int index = GetIndex(connection.Id);
        ArgumentOutOfRangeException.ThrowIfNegative(index);
        ConnectionObject connectionObject = _connections.ElementAt(index);
        // The live Status is carried onto the incoming Connection, so an edit keeps the
        // connection's current state.
        connection.Status = connectionObject.Connection.Status;
        connectionObject.Connection = connection;
        // Assigning the same object back through the indexer raises a Replace notification on the
        // ObservableCollection, which refreshes bound views.
        _connections[index] = connectionObject;
        this.ReinsertConnection(connectionObject);
        await InvokeConnectionUpdatedAsync(connectionObject);
    }

    /// <summary>
    /// Replaces the entry with the same Id; it throws for an unknown Id and leaves the attempted
    /// group and selection untouched.
    /// </summary>
    public void UpdateConnection(ConnectionObject connectionObject)
    {
        int index = GetIndex(connectionObject.Id);
        ArgumentOutOfRangeException.ThrowIfNegative(index);
        _connections[index] = connectionObject;
    }

    public Task RemoveConnectionAsync(string connectionId)
    {
        ConnectionObject? connectionObject = _connections.FirstOrDefault(item => item.Connection.Id.Equals(connectionId, StringComparison.Ordinal));
        if (connectionObject is not null)
        {
            int index = _connections.IndexOf(connectionObject);
            int connectAttemptedIndex = _connectAttemtedConnections.IndexOf(connectionObject);

            if (connectAttemptedIndex >= 0)
            {
                _connectAttemtedConnections.RemoveAt(connectAttemptedIndex);
            }

            _connections.RemoveAt(index);
        }
        // Runs even when the Id was not found, which still clears the selection if the list is
        // empty.
        UpdateSelectedConnectionByRemove(connectionId);
        return Task.CompletedTask;
    }

    public bool AnyConnected()
    {
        return Connections.Any(connection => connection.Connection.Status == ConnectionStatus.Connected);
    }

    /// <summary>
    /// True when an entry with a different Id is Connected; the Id comparison is ordinal.
    /// </summary>
    public bool AnotherConnectionAlreadyConnected(Connection connection)
    {
        return Connections.Any(c => c.Connection.Status == ConnectionStatus.Connected && !c.Id.Equals(connection.Id));
    }

    public async Task InvokeSystemConnectionsLoadedEvent()
    {
        if (ConnectionsLoaded is not null)
        {
            await ConnectionsLoaded();
        }
    }

    public async Task InvokeConnectionRenamedEvent(Connection connection)
    {
        // The event carries the stored object for that Id, not the passed Connection; unknown ids
        // raise nothing.
        var connectionObject = _connections.FirstOrDefault(con => con.Connection.Id == connection.Id);
        if (connectionObject is null)
        {
            return;
        }
        if (ConnectionRenamed is not null)
        {
            await ConnectionRenamed(connectionObject);
        }
    }

    public void DisposeSystemConnections()
    {
        // Indices of system connections are collected in ascending order and then reversed, so
        // removing later positions first does not shift the ones still to remove. Example: system
        // entries at 1 and 3 are removed as 3, then 1.
        foreach (int index in _connections.Select((item, index) => new { item, index }).Where(connectionObject => connectionObject.item.Connection.IsSystemConnection).Select(connectionObject => connectionObject.index).Reverse())
        {
            int connectAttemptedIndex = _connectAttemtedConnections.IndexOf(_connections[index]);
            if (connectAttemptedIndex >= 0)
            {
                _connectAttemtedConnections.RemoveAt(connectAttemptedIndex);
            }
            _connections.RemoveAt(index);
        }

        // Iterates over a copy; every remaining entry is marked Disconnected and reassigned so the
        // collection raises Replace notifications.
        foreach (ConnectionObject connection in new List<ConnectionObject>(_connections))
        {
            int index = _connections.IndexOf(connection);
            connection.Connection.Status = ConnectionStatus.Disconnected;
            _connections[index] = connection;
        }
    }

    public async ValueTask InvokeAscHandshakeAsync(string id)
    {
        if (AscHandshakeProgress is not null)
        {
            await AscHandshakeProgress(id);
        }
    }

    /// <summary>
    /// Matches on ConnectionObject.Id with ordinal comparison and returns null when nothing
    /// matches.
    /// </summary>
    public ConnectionObject? GetConnectionObjectById(string id)
    {
        return _connections.FirstOrDefault(connectionObject => connectionObject.Id.Equals(id, StringComparison.Ordinal));
    }

    /// <summary>
    /// Reports for unknown ids are dropped without raising OTPChallenge.
    /// </summary>
    public void StartOTPChallenge(VpnConnectionStatusArgs statusArgs)
    {
        ConnectionObject? connectionObject = GetConnectionObjectById(statusArgs.Id);
        if (connectionObject is not null)
        {
            OTPChallenge?.Invoke(connectionObject);
        }
    }

    public async void ConnectAttemt(string connectionObjectId)
    {
        // The check keeps unknown ids away from MoveConnectionToTopAsync, which would throw for
        // them.
        if (GetConnectionObjectById(connectionObjectId) is not null)
        {
            await MoveConnectionToTopAsync(connectionObjectId);
        }
    }

    public void StartChallengeFailed(ConnectionObject connectionObject)
    {
        // A null argument raises nothing.
        if (connectionObject is not null)
        {
            ChallengeFailed?.Invoke(connectionObject);
        }
    }

    /// <summary>
    /// Passes the count straight to FailedSystemConnectionDeletions and completes synchronously.
    /// </summary>
    public Task ReceivedFailedSystemConnectionDeletions(int failedDeletions)
    {
        FailedSystemConnectionDeletions?.Invoke(failedDeletions);
        return Task.CompletedTask;
    }

    public Task WaitForSystemDeletions(int userFailures)
    {
        WaitForFailedSystemConnectionDeletions?.Invoke(userFailures);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Forwards the list to the event unchanged; the store keeps no copy of the paths.
    /// </summary>
    public Task OnMigratedConnectionsLoaded(List<string> connectionPaths)
    {
        MigratedConnectionsLoaded?.Invoke(connectionPaths);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Resets Initialized and empties both collections; SelectedConnection and event subscriptions
    /// are not cleared.
    /// </summary>
    public void Dispose()
    {
        Initialized = false;
        _connections.Clear();
        _connectAttemtedConnections.Clear();
    }
}
