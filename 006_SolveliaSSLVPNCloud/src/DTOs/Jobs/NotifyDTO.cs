using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs;

/// <summary>
/// Websocket message telling that jobs wait; its payload names the url the jobs are fetched from
/// and their results are posted to.
/// </summary>
public record NotifyDTO : BaseDTO
{
    [JsonProperty("payload")]
    public NotifyPayloadDTO Payload { get; set; } = new();
}
