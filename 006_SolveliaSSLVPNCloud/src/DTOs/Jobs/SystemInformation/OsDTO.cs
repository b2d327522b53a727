using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.SystemInformation;

public record OsDTO
{
    [JsonProperty("architecture")]
    public string Architecture { get; set; } = string.Empty;

    [JsonProperty("lts")]
    public bool Lts { get; set; }

    [JsonProperty("platform")]
    public string Platform { get; set; } = string.Empty;

    [JsonProperty("servicePack")]
    public string ServicePack { get; set; } = string.Empty;

    [JsonProperty("version")]
    public string Version { get; set; } = string.Empty;
}
