using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs;

/// <summary>
/// Websocket message by which the cloud closes the connection; Wait holds the seconds to wait
/// before connecting again.
/// </summary>
public record ByeByeDTO : BaseDTO
{
    [JsonProperty("payload")]
    public ByeByePayloadDTO Payload { get; set; } = new();
}
