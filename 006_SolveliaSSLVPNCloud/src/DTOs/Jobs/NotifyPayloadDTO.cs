using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs;

public record NotifyPayloadDTO
{
    [JsonProperty("url")]
    public string Url { get; set; } = string.Empty;
}
