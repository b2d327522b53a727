using System.Runtime.Versioning;
using Microsoft.Win32;
using Solvelia.SSLVPN.DTOs;

namespace Solvelia.SSLVPN.RegistryProviders;

/// <summary>
/// The connection store shared by the client and the service provider: one subkey per connection
/// under SOFTWARE\Solvelia VPN Client\Connections of the given hive, written and read through the
/// given actions.
/// </summary>
/// <param name="hive">The parent hive</param>
/// <param name="view">The registry view</param>
/// <param name="setAction">Writes a connection's values into its key, leaving out the named properties</param>
/// <param name="getAction">Reads a connection's values from its key, leaving out the named properties</param>
[SupportedOSPlatform("Windows")]
public abstract class RegistryBase(
    RegistryHive hive,
    RegistryView view,
    Action<ConnectionDTO, RegistryKey, string[]> setAction,
    Action<ConnectionDTO, RegistryKey, string[]> getAction) : IRegistryBase
{
    /// <summary>
    /// The application's key; the updater reads the same key.
    /// </summary>
    protected const string APP_KEY = @"SOFTWARE\Solvelia VPN Client";

    private const string RUN_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
    private const string RUN_VALUE = "Solvelia VPN Client";

    /// <summary>
    /// Opens (and creates when missing) the application's key.
    /// </summary>
    protected RegistryKey OpenAppKey()
    {
        using var baseKey = RegistryKey.OpenBaseKey(hive, view);
        return baseKey.CreateSubKey(APP_KEY, true);
    }

    protected RegistryKey OpenConnectionsKey()
    {
        using var appKey = OpenAppKey();
        return appKey.CreateSubKey("Connections", true);
    }

    protected RegistryKey OpenSettingsKey()
    {
        using var appKey = OpenAppKey();
        return appKey.CreateSubKey("Settings", true);
    }

    /// <summary>
    /// Writes the connection under a subkey named after its Id, replacing the values it has.
    /// </summary>
    public Task AddConnection(ConnectionDTO connectionDTO)
    {
        using var key = OpenConnectionsKey();
        using var subKey = key.CreateSubKey(connectionDTO.Id, true);
        setAction(connectionDTO, subKey, [nameof(ConnectionDTO.Id)]);
        return Task.CompletedTask;
    }

    /// <summary>
    /// A missing connection is no error.
    /// </summary>
    public Task DeleteConnection(string connectionId)
    {
        using var key = OpenConnectionsKey();
        key.DeleteSubKeyTree(connectionId, false);
        return Task.CompletedTask;
    }

    public Task DeleteUserCredentials(string connectionId)
    {
        using var key = OpenConnectionsKey();
        using var subKey = key.OpenSubKey(connectionId, true);
        subKey?.DeleteValue(nameof(ConnectionDTO.UserName), false);
        subKey?.DeleteValue(nameof(ConnectionDTO.UserPass), false);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Writes only the Context value of an existing connection.
    /// </summary>
    public Task UpdateConnectionContext(ConnectionDTO connectionDTO)
    {
        using var key = OpenConnectionsKey();
        using var subKey = key.OpenSubKey(connectionDTO.Id, true);
        if (subKey is null)
            return Task.CompletedTask;

        var allButContext = typeof(ConnectionDTO).GetProperties()
            .Select(property => property.Name)
            .Where(name => name != nameof(ConnectionDTO.Context))
            .ToArray();
        setAction(connectionDTO, subKey, allButContext);
        return Task.CompletedTask;
    }

    public IEnumerable<ConnectionDTO> GetConnections()
    {
        using var key = OpenConnectionsKey();
        var connections = new List<ConnectionDTO>();

        foreach (var connectionId in key.GetSubKeyNames())
        {
            using var subKey = key.OpenSubKey(connectionId);
            if (subKey is null)
                continue;

            var connectionDTO = new ConnectionDTO { Id = connectionId };
            getAction(connectionDTO, subKey, [nameof(ConnectionDTO.Id)]);
            connections.Add(connectionDTO);
        }

        return connections;
    }

    public void DeletePin(string connectionId)
    {
        using var key = OpenConnectionsKey();
        using var subKey = key.OpenSubKey(connectionId, true);
        subKey?.DeleteValue(nameof(ConnectionDTO.Pin), false);
    }

    /// <summary>
    /// Adds or removes the client in the hive's Run key, so it starts at logon.
    /// </summary>
    /// <param name="isChecked">True to start at logon.</param>
    /// <param name="currentProcessPath">The client's path; needed only when <paramref name="isChecked"/> is true.</param>
    public void RegisterStartup(bool isChecked, string? currentProcessPath = null)
    {
        using var baseKey = RegistryKey.OpenBaseKey(hive, view);
        using var runKey = baseKey.CreateSubKey(RUN_KEY, true);

        if (isChecked && !string.IsNullOrEmpty(currentProcessPath))
        {
            runKey.SetValue(RUN_VALUE, "\"" + currentProcessPath + "\"", RegistryValueKind.String);
        }
        else
        {
            runKey.DeleteValue(RUN_VALUE, false);
        }
    }

    /// <summary>
    /// A missing or unreadable version gives 0.0, the version of configs saved before versions
    /// were stored.
    /// </summary>
    public Version GetConnectionVersion(string connectionId)
    {
        using var key = OpenConnectionsKey();
        using var subKey = key.OpenSubKey(connectionId);
        var value = subKey?.GetValue(nameof(ConnectionDTO.Version)) as string;
        return Version.TryParse(value, out var version) ? version : new Version(0, 0);
    }
}
