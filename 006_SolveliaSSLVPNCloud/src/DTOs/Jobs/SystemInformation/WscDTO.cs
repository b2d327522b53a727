using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.SystemInformation;

/// <summary>
/// Windows Security Center health of each provider.
/// </summary>
public record WscDTO
{
    [JsonProperty("providerFirewall")]
    public string ProviderFirewall { get; set; } = string.Empty;

    [JsonProperty("providerSettings")]
    public string ProviderSettings { get; set; } = string.Empty;

    [JsonProperty("providerAntivirus")]
    public string ProviderAntivirus { get; set; } = string.Empty;

    [JsonProperty("providerInternetSettings")]
    public string ProviderInternetSettings { get; set; } = string.Empty;

    [JsonProperty("providerUAC")]
    public string ProviderUAC { get; set; } = string.Empty;

    [JsonProperty("providerService")]
    public string ProviderService { get; set; } = string.Empty;
}
