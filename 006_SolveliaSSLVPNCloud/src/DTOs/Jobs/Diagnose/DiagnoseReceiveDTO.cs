/*
 * Requests a diagnosis for the connection given by connectionId.
 */
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.Diagnose;
public record DiagnoseReceiveDTO : BaseDTO
{
    [JsonProperty("connectionId")]
    public string ConnectionId { get; set; } = string.Empty;
}
