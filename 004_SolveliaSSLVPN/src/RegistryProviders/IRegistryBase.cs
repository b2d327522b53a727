/*
 * Windows-only base contract for stored connections: add, update, list and delete entries, and
 * clear credentials or PIN by connection id.
 */
using Solvelia.SSLVPN.DTOs;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.RegistryProviders;

[SupportedOSPlatform("Windows")]
public interface IRegistryBase
{
    public Task AddConnection(ConnectionDTO connectionDTO);
    public Task DeleteConnection(string connectionId);
    public Task DeleteUserCredentials(string connectionId);
    public Task UpdateConnectionContext(ConnectionDTO connectionDTO);
    public IEnumerable<ConnectionDTO> GetConnections();
    public void DeletePin(string connectionId);
    /// <summary>
    /// The path is optional and defaults to null, so callers may pass only the flag.
    /// </summary>
    public void RegisterStartup(bool isChecked, string? currentProcessPath = null);
    /// <summary>
    /// Returns a Version per connection id, so callers can compare stored entries by version.
    /// </summary>
    public Version GetConnectionVersion(string connectionId);
}
