using Solvelia.SSLVPN.Enumerations.Settings;
using Solvelia.SSLVPN.Models.Settings;
using Solvelia.SSLVPN.Profiles;
using Solvelia.SSLVPN.Profiles.Enumerations;

namespace Solvelia.SSLVPN.Tests;

public class ProfileTests
{
    [Fact]
    public void UpdateAppSettingsOverridesOnlyLockedSettings()
    {
        var profile = new Profile(new Restrictions(), new ProfileSettings
        {
            Startup = SettingsType.Aktivated,
            Popup = SettingsType.Deactivated,
            Language = LanguageType.English
        });
        var settings = new AppSettings { Startup = false, Popup = true, Minimize = true, Display = DisplayMode.Dark };

        var updated = profile.UpdateAppSettings(settings);

        Assert.True(updated.Startup);
        Assert.False(updated.Popup);
        Assert.Equal(LanguageCulture.English, updated.Language);
        Assert.True(updated.Minimize);
        Assert.Equal(DisplayMode.Dark, updated.Display);
    }

    [Fact]
    public void StoredProfileRoundTrips()
    {
        var profile = new Profile(new Restrictions { ConnectionDeleteAllowed = false }, new ProfileSettings { PreventDnsLeaks = SettingsType.Aktivated })
        {
            Id = "p1",
            Name = "Strict"
        };

        var stored = profile.ToDTO().ToProfile();

        Assert.Equal("Strict", stored.Name);
        Assert.False(stored.Restrictions.ConnectionDeleteAllowed);
        Assert.True(stored.Restrictions.ConnectionEditAllowed);
        Assert.True(stored.UpdateSystemSettings(new SystemSettings()).PreventDnsLeaks);
    }
}
