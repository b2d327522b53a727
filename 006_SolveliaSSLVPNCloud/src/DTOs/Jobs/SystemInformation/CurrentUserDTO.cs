using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.SystemInformation;

/// <summary>
/// The user of the active session.
/// </summary>
public record CurrentUserDTO
{
    [JsonProperty("name")]
    public string Name { get; set; } = string.Empty;

    [JsonProperty("sid")]
    public string Sid { get; set; } = string.Empty;
}
