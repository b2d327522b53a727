/*
 * Keeps the worker's in-memory lists of connections, connectors and user connection information,
 * and raises events on most changes. Most mutators raise their event after changing the list, but
 * AddLoadedConnection, RemoveAllClientConnections and UpdateConnectionContextAsync change state
 * silently. Only ConnectionProgressing and RemoveFromConnectorList take _lock. The list properties
 * return copies, so callers can enumerate them while the store changes.
 */
using Solvelia.SSLVPN.Enumerations.Connection;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Models;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Stores;

[SupportedOSPlatform("Windows")]
internal class ConnectionStore
{
    /// <summary>
    /// Taken only by ConnectionProgressing and RemoveFromConnectorList; the other members touch the
    /// lists without it.
    /// </summary>
    private object _lock = new();
    internal event Action<ConnectionUpdate, IConnector>? ConnectorListChanged;
    internal event Action<ConnectionUpdate, Connection>? ConnectionListChanged;
    internal event Action<string>? RemovedFromConnectionList;
    internal event Action? UserConnectionInformationsLoaded;
    internal event Action<IConnector>? UserConnectionConnecting;

    private readonly List<IConnector> _connectorList = [];
    private readonly List<Connection> _connectionList = [];
    /// <summary>
    /// Replaced by a new list on each load, after the old instance has been cleared.
    /// </summary>
    private List<ConnectionInformationDTO> _unserConnectionInformations = [];

    internal IEnumerable<Connection> ConnectionList
    {
        get
        {
            return GetConnectionList();
        }
    }

    internal IEnumerable<IConnector> ConnectorList
    {
        get
        {
            return GetConnectorList();
        }
    }

    /// <summary>
    /// Exposes the live list instance, so a reference held across a reload sees the old list
    /// emptied.
    /// </summary>
    internal IEnumerable<ConnectionInformationDTO> UserConnectionInformations => _unserConnectionInformations;

    /// <summary>
    /// Copies the list so enumeration is independent of later changes; any exception while copying
    /// yields an empty sequence.
    /// </summary>
    private IEnumerable<Connection> GetConnectionList()
    {
        try
        {
            return new List<Connection>(_connectionList);

        }
        catch
        {
            return [];
        }
    }
    private IEnumerable<IConnector> GetConnectorList()
    {
        try
        {
            return new List<IConnector>(_connectorList);

        }
        catch
        {
            return [];
        }
    }

    /// <summary>
    /// Returns an already completed task: true only if a connector whose connection id matches
    /// ordinally is Connecting or Connected, false for an empty list or no match.
    /// </summary>
    internal Task<bool> ConnectionProgressing(string connectionId)
    {
        lock (_lock)
        {
            if (_connectorList.Count == 0)
            {
                return Task.FromResult(false);
            }
            foreach (var item in _connectorList)
            {
                if (item.Connection.Id.Equals(connectionId, StringComparison.Ordinal))
                {
                    if (item.Connection.Status == ConnectionStatus.Connecting ||
                    item.Connection.Status == ConnectionStatus.Connected)
                    {
                        return Task.FromResult(true);
                    }
                }
            }
        }
        return Task.FromResult(false);
    }

    /// <summary>
    /// Unlike AddToConnectionList, this raises no event; neither method checks for duplicates.
    /// </summary>
    internal void AddLoadedConnection(Connection connection)
    {
        _connectionList.Add(connection);
    }
    internal void AddToConnectorList(IConnector connector)
    {
        _connectorList.Add(connector);
        ConnectorListChanged?.Invoke(ConnectionUpdate.Added, connector);
    }

    /// <summary>
    /// Removes only the first connector with the same connection id, using an ordinal match. The
    /// event carries the connector that was passed in, not the stored one.
    /// </summary>
    internal void RemoveFromConnectorList(IConnector? connector)
    {
        lock (_lock)
        {
            if (null == connector)
                return;

            if (_connectorList.Count == 0)
            {
                return;
            }

            int index = _connectorList.FindIndex(savedConnector => savedConnector.Connection.Id.Equals(connector?.Connection.Id, StringComparison.Ordinal));
            if (index != -1)
            {
                _connectorList.RemoveAt(index);
                ConnectorListChanged?.Invoke(ConnectionUpdate.Removed, connector);
            }
        }
    }

    internal void AddToConnectionList(Connection connection)
    {
        _connectionList.Add(connection);
        ConnectionListChanged?.Invoke(ConnectionUpdate.Added, connection);
    }

    internal void RemoveFromConnectionList(string connectionId)
    {
        // Removes only the first connection with this id and raises the event only when something
        // was removed.
        int index = _connectionList.FindIndex(connection => connection.Id.Equals(connectionId));
        if (index != -1)
        {
            _connectionList.RemoveAt(index);
            RemovedFromConnectionList?.Invoke(connectionId);
        }
    }

    internal void UpdateConnectionList(Connection connection)
    {
        // Swaps the entry at the same index so list order is kept; with no match there is no
        // change and no event.
        int index = _connectionList.FindIndex(connections => connections.Id.Equals(connection.Id));
        if (index != -1)
        {
            _connectionList.RemoveAt(index);
            _connectionList.Insert(index, connection);
            ConnectionListChanged?.Invoke(ConnectionUpdate.Updated, connection);
        }
    }

    internal Connection FindConnectionById(string connectionId)
    {
        // First throws InvalidOperationException when no connection has this id.
        return _connectionList.First(connection => connection.Id.Equals(connectionId, StringComparison.Ordinal));
    }

    internal bool ConnectionAlreadyExists(Connection connection)
    {
        // Uses Connection's own equality rather than comparing ids as the other lookups do.
        return _connectionList.Contains(connection);
    }

    internal IEnumerable<Connection> GetSystemConnections()
    {
        try
        {
            // Filters the copy taken by ConnectionList at this moment; the filter itself runs when
            // the result is enumerated.
            return ConnectionList.Where(connection => connection.IsSystemConnection);
        }
        catch (Exception)
        {
            return [];
        }
    }

    internal void RemoveAllClientConnections()
    {
        // Keeps only system connections and raises no event.
        _connectionList.RemoveAll(item => item.IsSystemConnection == false);
    }

    internal ValueTask InvokeUserConnectionInformationsLoaded(IEnumerable<ConnectionInformationDTO> connectionInformationDTOs)
    {
        // The old list is cleared before being replaced, so earlier holders of
        // UserConnectionInformations see it empty before the event fires.
        _unserConnectionInformations.Clear();
        _unserConnectionInformations = [.. connectionInformationDTOs];
        UserConnectionInformationsLoaded?.Invoke();
        return ValueTask.CompletedTask;
    }

    internal ValueTask ClearUserConnectionInformations()
    {
        _unserConnectionInformations.Clear();
        return ValueTask.CompletedTask;
    }

    internal ValueTask InvokeUserConnectionConnecting(IConnector? connector)
    {
        // A null connector is ignored and raises no event.
        if (connector is not null)
        {
            UserConnectionConnecting?.Invoke(connector);
        }
        return ValueTask.CompletedTask;
    }

    internal ValueTask UpdateConnectionContextAsync(Connection connection)
    {
        int index = _connectionList.FindIndex(connections => connections.Id.Equals(connection.Id));
        if (index == -1)
        {
            return ValueTask.CompletedTask;
        }

        // Copies Status and Context onto the stored object in place rather than replacing it, so
        // other references to that object see the change; no event is raised.
        _connectionList[index].Status = connection.Status;
        _connectionList[index].Context = connection.Context;
        return ValueTask.CompletedTask;
    }
}
