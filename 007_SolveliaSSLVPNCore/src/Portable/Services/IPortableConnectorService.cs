/*
 * Declares a hosted service that manages VPN connectors. The int from FindFreeConnector matches
 * the connector number CreateConnector takes, and the resulting connector is passed to
 * ConnectAsync or AutoConnectAsync.
 */
using Solvelia.SSLVPN.Logging;
using Solvelia.SSLVPN.Models;
using Microsoft.Extensions.Hosting;

namespace Solvelia.SSLVPN.Core.Portable.Services;

public interface IPortableConnectorService : IHostedService
{
    public int FindFreeConnector();
    public IConnector CreateConnector(int connectorNum, Connection connection);
    public Task ConnectAsync(Connection connection, IConnector connector);
    public Task DisconnectAsync(string connectionId);
    public Task CloseAllVpnConnectionsAsync();
    public IConnector GetConnector(string id);
    public Task AutoConnectAsync(Connection connection, IConnector connector);
}
