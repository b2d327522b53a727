using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.SystemInformation;

/// <summary>
/// Utilization is in percent.
/// </summary>
public record CpuDTO
{
    [JsonProperty("name")]
    public string Name { get; set; } = string.Empty;

    [JsonProperty("cores")]
    public int Cores { get; set; }

    [JsonProperty("utilization")]
    public double Utilization { get; set; }
}
