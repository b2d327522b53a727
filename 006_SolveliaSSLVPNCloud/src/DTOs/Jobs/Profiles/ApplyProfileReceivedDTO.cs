using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.Profiles;

/// <summary>
/// A settings profile job: the profile's id and name, its restrictions and its settings.
/// </summary>
public record ApplyProfileReceivedDTO<TRestrictions> : BaseDTO where TRestrictions : new()
{
    [JsonProperty("profile")]
    public ProfileInfoDTO Profile { get; set; } = new();

    [JsonProperty("restrictions")]
    public TRestrictions Restrictions { get; set; } = new();

    [JsonProperty("settings")]
    public ProfileSettingsDTO Settings { get; set; } = new();
}
