/*
 * Windows-only client store that adds app settings read and write, plus bulk deletion of user
 * connections by id, to the shared registry contract.
 */
using Solvelia.SSLVPN.DTOs;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.RegistryProviders;

[SupportedOSPlatform("Windows")]
public interface IClientRegistryProvider : IRegistryBase
{
    public AppSettingsDTO GetSettings();
    public Task AddSettings(AppSettingsDTO appSettingsDTO);
    public Task DeleteAllUserConnections(IEnumerable<string> connectionsIds);
}
