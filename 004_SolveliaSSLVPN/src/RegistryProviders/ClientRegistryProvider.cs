using System.Runtime.Versioning;
using Microsoft.Win32;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Extensions;

namespace Solvelia.SSLVPN.RegistryProviders;

/// <summary>
/// This registry provider is meant to be used by the client, in the user's hive.
/// </summary>
/// <param name="hive">The parent hive</param>
/// <param name="view">The registry view</param>
/// <param name="setAction">The assosiated set action</param>
/// <param name="getAction">The associated get action</param>
[SupportedOSPlatform("Windows")]
public class ClientRegistryProvider(
    RegistryHive hive,
    RegistryView view,
    Action<ConnectionDTO, RegistryKey, string[]> setAction,
    Action<ConnectionDTO, RegistryKey, string[]> getAction)
    : RegistryBase(hive, view, setAction, getAction), IClientRegistryProvider
{
    /// <summary>
    /// Values not stored keep the defaults of <see cref="AppSettingsDTO"/>.
    /// </summary>
    public AppSettingsDTO GetSettings()
    {
        var settings = new AppSettingsDTO();
        using var key = OpenSettingsKey();
        settings.GetObjectRegistryValues(key);
        return settings;
    }

    public Task AddSettings(AppSettingsDTO appSettingsDTO)
    {
        using var key = OpenSettingsKey();
        appSettingsDTO.SetObjectRegistryValues(key);
        return Task.CompletedTask;
    }

    public async Task DeleteAllUserConnections(IEnumerable<string> connectionsIds)
    {
        foreach (var connectionId in connectionsIds)
        {
            await DeleteConnection(connectionId);
        }
    }
}
