/*
 * Holds one connection's check result: how and to what the host resolved, its port, whether it was
 * reachable, and the client's public IP. It does not derive from BaseDTO and sits inside
 * DiagnoseResponseDTO.
 */
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.Diagnose;
public record DiagnoseDTO
{
    [JsonProperty("connectionId")]
    public string ConnectionId { get; set; } = string.Empty;

    [JsonProperty("hostResolveSource")]
    public string HostResolveSource { get; set; } = string.Empty;

    [JsonProperty("hostResolved")]
    public string HostResolved { get; set; } = string.Empty;

    [JsonProperty("hostPort")]
    public int HostPort { get; set; }

    [JsonProperty("isReachable")]
    public bool IsReachable { get; set; }

    [JsonProperty("clientPublicIP")]
    public string ClientPublicIP { get; set; } = string.Empty;
}
