using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.SystemInformation;

public record InterfacesDTO
{
    [JsonProperty("name")]
    public string Name { get; set; } = string.Empty;

    [JsonProperty("ips")]
    public IEnumerable<string> Ips { get; set; } = Enumerable.Empty<string>();
}
