using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.SystemInformation;

public record SystemDTO
{
    [JsonProperty("hardwareSerial")]
    public string HardwareSerial { get; set; } = string.Empty;

    [JsonProperty("hostname")]
    public string Hostname { get; set; } = string.Empty;

    [JsonProperty("uptimeSeconds")]
    public long UptimeSeconds { get; set; }

    [JsonProperty("hdd")]
    public List<HddDTO> Hdd { get; set; } = [];

    [JsonProperty("interfaces")]
    public List<InterfacesDTO> Interfaces { get; set; } = [];

    [JsonProperty("cpu")]
    public CpuDTO Cpu { get; set; } = new();

    [JsonProperty("ram")]
    public RamDTO Ram { get; set; } = new();
}
