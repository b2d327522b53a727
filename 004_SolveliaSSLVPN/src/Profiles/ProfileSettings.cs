using Solvelia.SSLVPN.Profiles.Enumerations;

namespace Solvelia.SSLVPN.Profiles;

/// <summary>
/// The settings a profile locks. Custom (the default) leaves the user's own choice in force.
/// </summary>
public record ProfileSettings
{
    public LanguageType Language { get; set; }
    public DisplayType DisplayMode { get; set; }
    public SettingsType Migration { get; set; }
    public SettingsType Startup { get; set; }
    public SettingsType BlockShutdown { get; set; }
    public SettingsType Popup { get; set; }
    public SettingsType Minimize { get; set; }
    public SettingsType AllowMultiConnections { get; set; }
    public SettingsType MinimizedStartup { get; set; }
    public SettingsType EnableAutoUpdates { get; set; }
    public SettingsType PreventDnsLeaks { get; set; }
    public SettingsType StartMinimalGui { get; set; }
}
