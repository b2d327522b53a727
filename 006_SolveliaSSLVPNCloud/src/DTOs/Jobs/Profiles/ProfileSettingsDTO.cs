using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.DTOs.Jobs.Profiles;

/// <summary>
/// The settings groups of a profile. Each value is the number of a local settings enum
/// (SettingsType, LanguageType, DisplayType).
/// </summary>
public record ProfileSettingsDTO
{
    [JsonProperty("appearance")]
    public AppearanceSettingsDTO Appearance { get; set; } = new();

    [JsonProperty("start")]
    public StartSettingsDTO Start { get; set; } = new();

    [JsonProperty("connections")]
    public ConnectionsSettingsDTO Connections { get; set; } = new();

    [JsonProperty("advanced")]
    public AdvancedSettingsDTO Advanced { get; set; } = new();
}

public record AppearanceSettingsDTO
{
    [JsonProperty("language")]
    public int Language { get; set; }

    [JsonProperty("darkmode")]
    public int Darkmode { get; set; }
}

public record StartSettingsDTO
{
    [JsonProperty("startOnWindows")]
    public int StartOnWindows { get; set; }

    [JsonProperty("startMinimized")]
    public int StartMinimized { get; set; }

    [JsonProperty("startMinimalGui")]
    public int StartMinimalGui { get; set; }

    [JsonProperty("hideMigrationAssistant")]
    public int HideMigrationAssistant { get; set; }
}

public record ConnectionsSettingsDTO
{
    [JsonProperty("blockShutdown")]
    public int BlockShutdown { get; set; }

    [JsonProperty("showPopupWhenMinimized")]
    public int ShowPopupWhenMinimized { get; set; }

    [JsonProperty("minimizeAfterConnect")]
    public int MinimizeAfterConnect { get; set; }

    [JsonProperty("allowMultipleConnections")]
    public int AllowMultipleConnections { get; set; }
}

public record AdvancedSettingsDTO
{
    [JsonProperty("enableAutoUpdates")]
    public int EnableAutoUpdates { get; set; }

    [JsonProperty("preventDnsLeaks")]
    public int PreventDnsLeaks { get; set; }
}
