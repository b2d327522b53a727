using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.SystemInformation;

/// <summary>
/// Memory in bytes.
/// </summary>
public record RamDTO
{
    [JsonProperty("free")]
    public long Free { get; set; }

    [JsonProperty("size")]
    public long Size { get; set; }

    [JsonProperty("used")]
    public long Used { get; set; }
}
