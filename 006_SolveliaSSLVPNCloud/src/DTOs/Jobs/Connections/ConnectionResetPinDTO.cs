/*
 * Carries only the connectionId of the connection for a PIN reset.
 */
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.Connections;
public record ConnectionResetPinDTO : BaseDTO
{
    [JsonProperty("connectionId")]
    public string ConnectionId { get; set; } = string.Empty;
}
