using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs;

public record ByeByePayloadDTO
{
    [JsonProperty("message")]
    public string Message { get; set; } = string.Empty;

    [JsonProperty("wait")]
    public long Wait { get; set; }
}
