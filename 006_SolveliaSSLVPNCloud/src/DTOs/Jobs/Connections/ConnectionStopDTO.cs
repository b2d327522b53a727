/*
 * Names, under the JSON key connectionId, the connection to stop.
 */
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.Connections;
public record ConnectionStopDTO : BaseDTO
{
    [JsonProperty("connectionId")]
    public string ConnectionId { get; set; } = string.Empty;
}
