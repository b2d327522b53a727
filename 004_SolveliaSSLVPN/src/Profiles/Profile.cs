using Newtonsoft.Json;
using Solvelia.SSLVPN.DTOs;

namespace Solvelia.SSLVPN.Profiles;

/// <summary>
/// A profile, containing all information to migriate all settings
/// </summary>
public record Profile
{
    public Profile()
    {
    }

    public Profile(Restrictions restrictions, ProfileSettings profileSettings)
    {
        // Restrictions is readonly and only set here, so after construction the instance can be
        // swapped only by building a new Profile.
        _restrictions = restrictions;
        Settings = profileSettings;
    }

    private string _id = string.Empty;

    /// <summary>
    /// A machine-id
    /// </summary>
    public string Id { get => _id; set => _id = value; }

    private string _name = string.Empty;
    /// <summary>
    /// A human-readable profile name
    /// </summary>
    public string Name { get => _name; set => _name = value; }

    /// <summary>
    /// Defaults to an empty Restrictions so the property is never null through the parameterless
    /// constructor.
    /// </summary>
    private readonly Restrictions _restrictions = new Restrictions();

    /// <summary>
    /// The restrictions applied to the client
    /// <para>
    /// Such as:
    /// <list type="number">
    /// <item>Killswitch</item>
    /// <item>Allow connections editing / deleting</item>
    /// <item>Allow profile edition</item>
    /// <item>...</item>
    /// </list>
    /// </para>
    /// </summary>
    /// <remarks>Global settings, not profile specific</remarks>
    public Restrictions Restrictions => _restrictions;

    private ProfileSettings _settings = new ProfileSettings();


    ///<inheritdoc cref="ProfileSettings"/>
    public ProfileSettings Settings { get => _settings; set => _settings = value; }

    /// <summary>
    /// Update the current application settings, overging the global ones
    /// </summary>
    /// <param name="currentAppSettings">The current application settings</param>
    /// <returns>The updated <paramref name="currentAppSettings"/></returns>
    public Models.Settings.AppSettings UpdateAppSettings(Models.Settings.AppSettings currentAppSettings)
    {
        currentAppSettings.Language = currentAppSettings.UpdateLanguage(Settings.Language, currentAppSettings.Language);
        currentAppSettings.Display = currentAppSettings.UpdateDisplayMode(Settings.DisplayMode, currentAppSettings.Display);
        currentAppSettings.Migration = currentAppSettings.UpdateSetting(Settings.Migration, currentAppSettings.Migration);
        currentAppSettings.Startup = currentAppSettings.UpdateSetting(Settings.Startup, currentAppSettings.Startup);
        currentAppSettings.BlockShutdown = currentAppSettings.UpdateSetting(Settings.BlockShutdown, currentAppSettings.BlockShutdown);
        currentAppSettings.Popup = currentAppSettings.UpdateSetting(Settings.Popup, currentAppSettings.Popup);
        currentAppSettings.Minimize = currentAppSettings.UpdateSetting(Settings.Minimize, currentAppSettings.Minimize);
        currentAppSettings.AllowMultiConnections = currentAppSettings.UpdateSetting(Settings.AllowMultiConnections, currentAppSettings.AllowMultiConnections);
        currentAppSettings.MinimizedStartup = currentAppSettings.UpdateSetting(Settings.MinimizedStartup, currentAppSettings.MinimizedStartup);
        currentAppSettings.StartMinimalGui = currentAppSettings.UpdateSetting(Settings.StartMinimalGui, currentAppSettings.StartMinimalGui);
        return currentAppSettings;
    }

    /// <summary>
    /// Update the current system settings, overging the global ones
    /// </summary>
    /// <param name="currentSystemSettings">The current system settings</param>
    /// <returns>The updated <paramref name="currentSystemSettings"/></returns>
    public Models.Settings.SystemSettings UpdateSystemSettings(Models.Settings.SystemSettings currentSystemSettings)
    {
        currentSystemSettings.AutoUpdate = currentSystemSettings.UpdateSetting(Settings.EnableAutoUpdates, currentSystemSettings.AutoUpdate);
        currentSystemSettings.PreventDnsLeaks = currentSystemSettings.UpdateSetting(Settings.PreventDnsLeaks, currentSystemSettings.PreventDnsLeaks);
        return currentSystemSettings;
    }

    /// <summary>
    /// Convert the profile to a data transfer object.
    /// </summary>
    /// <returns>A usable <see cref="ProfileDTO"/> instance.</returns>
    public ProfileDTO ToDTO()
    {
        // Restrictions and Settings are stored as JSON strings, so the DTO holds flat text fields
        // for the registry.
        var profileDTO = new ProfileDTO
        {
            Id = Id,
            Name = Name,
            Restrictions = JsonConvert.SerializeObject(Restrictions),
            Settings = JsonConvert.SerializeObject(Settings)
        };

        return profileDTO;
    }

}
