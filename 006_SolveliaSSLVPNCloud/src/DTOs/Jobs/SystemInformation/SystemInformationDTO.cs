using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.SystemInformation;

/// <summary>
/// The machine report sent with the startup and other system events.
/// </summary>
public record SystemInformationDTO
{
    [JsonProperty("system")]
    public SystemDTO System { get; set; } = new();

    [JsonProperty("os")]
    public OsDTO Os { get; set; } = new();

    [JsonProperty("security")]
    public SecurityDTO Security { get; set; } = new();

    [JsonProperty("client")]
    public ClientDTO Client { get; set; } = new();

    [JsonProperty("currentUser")]
    public CurrentUserDTO CurrentUser { get; set; } = new();
}
