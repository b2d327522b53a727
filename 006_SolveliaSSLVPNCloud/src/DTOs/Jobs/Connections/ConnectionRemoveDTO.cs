/*
 * Names, under the JSON key connectionId, the connection to remove.
 */
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.Connections;
public record ConnectionRemoveDTO : BaseDTO
{
    [JsonProperty("connectionId")]
    public string ConnectionId { get; set; } = string.Empty;
}
