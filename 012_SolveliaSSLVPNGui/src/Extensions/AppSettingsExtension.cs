using System.Globalization;
using System.Windows;
using Solvelia.SSLVPN.Enumerations.Settings;
using Solvelia.SSLVPN.Models.Settings;
using Solvelia.SSLVPN.Win32.Kernel;

namespace Solvelia.SSLVPN.Gui.Extensions;

/// <summary>
/// Applies the language and the display mode of the settings to the application's resources by
/// swapping the merged string and theme dictionaries.
/// </summary>
public static class AppSettingsExtension
{
    private const string LANGUAGES_FOLDER = "Resources/Languages/";
    private const string THEMES_FOLDER = "Resources/Themes/";

    /// <summary>
    /// Merges the strings of the settings' language; System follows the Windows display
    /// language, German for German and English for every other.
    /// </summary>
    public static ValueTask SetLanguageAsync(this AppSettings appSettings)
    {
        var language = appSettings.Language;
        if (language == LanguageCulture.System)
        {
            language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de" ? LanguageCulture.Deutsch : LanguageCulture.English;
        }

        ReplaceDictionary(LANGUAGES_FOLDER, $"{LANGUAGES_FOLDER}{language}.xaml");
        return ValueTask.CompletedTask;
    }

    /// <summary>
    /// Merges the theme of the new settings' display mode when it differs from these settings'
    /// mode or no theme is merged yet; System follows the Windows app mode.
    /// </summary>
    public static ValueTask SetApplicationThemeAsync(this AppSettings appSettings, AppSettings newAppSettings)
    {
        if (appSettings.Display == newAppSettings.Display && FindDictionary(THEMES_FOLDER) is not null)
        {
            return ValueTask.CompletedTask;
        }

        var display = newAppSettings.Display;
        if (display == DisplayMode.System)
        {
            display = KernelFactory.Create().ShouldSystemUseDarkMode() ? DisplayMode.Dark : DisplayMode.Light;
        }

        ReplaceDictionary(THEMES_FOLDER, $"{THEMES_FOLDER}{display}.xaml");
        return ValueTask.CompletedTask;
    }

    private static ResourceDictionary? FindDictionary(string folder)
    {
        return Application.Current?.Resources.MergedDictionaries
            .FirstOrDefault(dictionary => dictionary.Source?.OriginalString.Contains(folder, StringComparison.OrdinalIgnoreCase) == true);
    }

    private static void ReplaceDictionary(string folder, string path)
    {
        if (Application.Current is null)
        {
            return;
        }

        var dictionaries = Application.Current.Resources.MergedDictionaries;
        var current = FindDictionary(folder);
        if (current is not null)
        {
            dictionaries.Remove(current);
        }

        dictionaries.Add(new ResourceDictionary
        {
            Source = new Uri($"pack://application:,,,/Solvelia.SSLVPN.Gui;component/{path}", UriKind.Absolute)
        });
    }
}
