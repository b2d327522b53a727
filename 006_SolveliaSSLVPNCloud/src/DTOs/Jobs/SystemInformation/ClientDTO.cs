using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.SystemInformation;

/// <summary>
/// The client program: its version, ruleset profile, uptime and a pending update.
/// </summary>
public record ClientDTO
{
    [JsonProperty("rulesetProfile")]
    public string RulesetProfile { get; set; } = string.Empty;

    [JsonProperty("lastUpdate")]
    public string LastUpdate { get; set; } = string.Empty;

    [JsonProperty("currentVersion")]
    public string CurrentVersion { get; set; } = string.Empty;

    [JsonProperty("uptimeSeconds")]
    public long UptimeSeconds { get; set; }

    [JsonProperty("updateVersion")]
    public string UpdateVersion { get; set; } = string.Empty;

    [JsonProperty("updateAvailable")]
    public bool UpdateAvaliable { get; set; }
}
