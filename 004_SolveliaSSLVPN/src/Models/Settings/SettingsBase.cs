/*
 * Translates requested settings into stored setting values, one method per setting. Each method
 * only returns the new value from the request and the current value, so the caller must store the
 * result.
 */
using Solvelia.SSLVPN.Enumerations.Settings;
using Solvelia.SSLVPN.Profiles.Enumerations;

namespace Solvelia.SSLVPN.Models.Settings;

public class SettingsBase
{
    public bool UpdateSetting(SettingsType settingsType, bool currentSetting)
    {
        // For example, Aktivated with currentSetting false returns true; any value other than
        // Deactivated or Aktivated keeps currentSetting.
        return settingsType switch
        {
            SettingsType.Deactivated => false,
            SettingsType.Aktivated => true,
            _ => currentSetting
        };
    }

    public DisplayMode UpdateDisplayMode(DisplayType displayMode, DisplayMode currentDisplayType)
    {
        // Any DisplayType other than System, Light or Dark keeps currentDisplayType.
        return displayMode switch
        {
            DisplayType.System => DisplayMode.System,
            DisplayType.Light => DisplayMode.Light,
            DisplayType.Dark => DisplayMode.Dark,
            _ => currentDisplayType
        };
    }

    public LanguageCulture UpdateLanguage(LanguageType languageType, LanguageCulture currentLanguage)
    {
        // Any LanguageType other than System, Deutsch or English keeps currentLanguage.
        return languageType switch
        {
            LanguageType.System => LanguageCulture.System,
            LanguageType.Deutsch => LanguageCulture.Deutsch,
            LanguageType.English => LanguageCulture.English,
            _ => currentLanguage
        };
    }
}
