/*
 * Names, under the JSON key connectionId, the connection to start.
 */
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.Connections;
public record ConnectionStartDTO : BaseDTO
{
    [JsonProperty("connectionId")]
    public string ConnectionId { get; set; } = string.Empty;
}
