using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.SystemInformation;

public record SecurityDTO
{
    [JsonProperty("wsc")]
    public WscDTO Wsc { get; set; } = new();
}
