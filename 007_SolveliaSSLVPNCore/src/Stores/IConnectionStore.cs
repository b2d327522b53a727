/*
 * Declares a disposable store of connections, held as an observable collection of ConnectionObject
 * with one optional selected entry. Its events tell subscribers about loading, additions, updates,
 * renames, connects and disconnects, OTP challenges, handshake progress, migrated connections and
 * failed system-connection deletions. Changing methods take either the Connection model or the
 * ConnectionObject wrapper. Several Invoke, Start and On methods let callers raise the matching
 * events from outside the store.
 */
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Utilities;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Models;
using System.Collections.ObjectModel;
using Solvelia.SSLVPN.Delegates;

namespace Solvelia.SSLVPN.Core.Stores;

public interface IConnectionStore : IDisposable
{
    public int ConnectionsInProgressCount { get; }

    public bool Initialized { get; set; }
    
    /// <summary>
    /// Being an ObservableCollection, it raises CollectionChanged on each add or remove, so bound
    /// views follow the store's contents.
    /// </summary>
    public ObservableCollection<ConnectionObject> Connections { get; }

    public ConnectionObject? SelectedConnection { get; set; }

    public event Action<ConnectionObject>? OTPChallenge;

    public event Action<ConnectionObject>? ChallengeFailed;
    
    public event AsyncAction? ConnectionsLoaded;
    
    public event Action? SelectedConnectionChanged;

    public event AsyncAction<ConnectionObject>? ConnectionChanged;

    public event AsyncAction<ConnectionObject>? ConnectionAdded;

    public event AsyncAction<ConnectionObject>? ConnectionUpdated;
    
    public event Action<ConnectionObject>? ConnectionConnected;

    public event Action<ConnectionObject>? ConnectionDisconnected;

    public event AsyncAction<ConnectionObject>? ConnectionRenamed;
    
    /// <summary>
    /// Carries a string id, the same type InvokeAscHandshakeAsync takes.
    /// </summary>
    public event AsyncAction<string> AscHandshakeProgress; 
    
    /// <summary>
    /// Carries the list of connection paths that OnMigratedConnectionsLoaded receives.
    /// </summary>
    public event Action<List<string>>?  MigratedConnectionsLoaded;

    /// <summary>
    /// Carries an int count, matching the argument of ReceivedFailedSystemConnectionDeletions.
    /// </summary>
    public event Action<int>? FailedSystemConnectionDeletions;

    /// <summary>
    /// Carries an int count, matching the userFailures argument of WaitForSystemDeletions.
    /// </summary>
    public event Action<int>? WaitForFailedSystemConnectionDeletions;

    public Task IntializeConnectionsAsync(IEnumerable<Connection> connections);

    public Task AddConnectionAsync(Connection connection);

    /// <summary>
    /// Synchronous overload that takes the ConnectionObject wrapper rather than the Connection
    /// model.
    /// </summary>
    public void UpdateConnection(ConnectionObject connectionObject); 
    
    public Task UpdateConnectionAsync(Connection connection);

    public Task RemoveConnectionAsync(string connectionId);

    public bool AnyConnected();

    /// <summary>
    /// Takes a connection so that this one can be told apart from the others.
    /// </summary>
    public bool AnotherConnectionAlreadyConnected(Connection connection);

    /// <summary>
    /// Takes both the status args and the ConnectionObject they apply to, so the caller picks the
    /// target.
    /// </summary>
    public Task UpdateConnectionStatusAsync(VpnConnectionStatusArgs args, ConnectionObject connectionObject);

    public Task InvokeSystemConnectionsLoadedEvent();

    public Task InvokeConnectionRenamedEvent(Connection connection);

    public ValueTask InvokeAscHandshakeAsync(string id);

    public void DisposeSystemConnections();

    public ConnectionObject? GetConnectionObjectById(string id);

    /// <summary>
    /// Takes only the status args, so the target connection has to be found from them.
    /// </summary>
    public void StartOTPChallenge(VpnConnectionStatusArgs statusArgs);

    public void StartChallengeFailed(ConnectionObject connectionObject);

    public void ConnectAttemt(string connectionObjectId);
    
    public Task ReceivedFailedSystemConnectionDeletions(int failedDeletions);

    public Task WaitForSystemDeletions(int userFailures);

    public Task OnMigratedConnectionsLoaded(List<string> connectionPaths);
}
