using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.SystemInformation;

/// <summary>
/// Sizes in bytes.
/// </summary>
public record HddDTO
{
    [JsonProperty("name")]
    public string Name { get; set; } = string.Empty;

    [JsonProperty("size")]
    public long Size { get; set; }

    [JsonProperty("used")]
    public long Used { get; set; }

    [JsonProperty("free")]
    public long Free { get; set; }

    [JsonProperty("bitlockerStatus")]
    public BitlockerDTO BitlockerStatus { get; set; } = new();
}
