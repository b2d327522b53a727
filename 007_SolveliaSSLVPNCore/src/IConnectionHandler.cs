using System.Security;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Core;

/// <summary>
/// Import, export, add, update, delete, credentials, PIN, OTP, connect and disconnect of
/// connections.
/// </summary>
public interface IConnectionHandler
{
    public Task<IEnumerable<Connection>> InitializeConnectionsAsync();
    public Task AddConnectionAsync(Connection connection);
    public Task UpdateConnectionAsync(Connection connection);
    public Task UpdateConnectionContextAsync(Connection connection);
    public Task RemoveConnectionAsync(Connection connection);
    public Task UpdateCredentialsAsync(Connection connection, SecureString? userName, SecureString? password);
    public Task DeleteUserCredentialsAsync(Connection connection);
    public Task DeletePinAsync(Connection connection);
    public Task SendOTPAsync(OTPDTO OTP);
    public Task AutoConnectToAsync(Connection connection);
    public Task ConnectToAsync(Connection connection);
    public Task DisconnectFromAsync(Connection connection);
    public Task DisconnectFromAllAsync();
    public Task<Connection> ImportConnectionAsync(ImportTypeEnum type, string path, string name, bool isSystemConection);
    public Task ExportConnectionAsync(Connection connection);
    public Task<bool> MultiExportConnectionAsync(List<Connection> connections, bool seperatedFiles = true);
    public Task ForcePinAsync(Connection connection);
}
