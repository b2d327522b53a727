using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs;

/// <summary>
/// Data stays raw JSON; each job command reads it into its own DTO.
/// </summary>
public record JobPayloadDTO
{
    [JsonProperty("data")]
    public JToken Data { get; set; } = new JObject();
}
