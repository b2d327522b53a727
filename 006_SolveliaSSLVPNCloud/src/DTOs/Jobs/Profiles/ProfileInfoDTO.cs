using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.Profiles;

public record ProfileInfoDTO
{
    [JsonProperty("id")]
    public string Id { get; set; } = string.Empty;

    [JsonProperty("name")]
    public string Name { get; set; } = string.Empty;
}
