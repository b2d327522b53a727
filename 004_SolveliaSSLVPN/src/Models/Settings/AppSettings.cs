using System.Security;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Enumerations.Settings;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.Models.Settings;

/// <summary>
/// The user's application settings, stored per user through <see cref="AppSettingsDTO"/>.
/// </summary>
public class AppSettings : SettingsBase
{
    public LanguageCulture Language { get; set; } = LanguageCulture.System;
    public DisplayMode Display { get; set; } = DisplayMode.Light;
    public bool Migration { get; set; }
    public bool Startup { get; set; }
    public bool BlockShutdown { get; set; }
    public bool Popup { get; set; } = true;
    public bool Minimize { get; set; }

    /// <summary>
    /// The id of the connection used last.
    /// </summary>
    public string LastConnection { get; set; } = string.Empty;
    public bool ShowFlyout { get; set; } = true;
    public bool AllowMultiConnections { get; set; }
    public bool MinimizedStartup { get; set; }

    /// <summary>
    /// True when the application is protected by <see cref="AppPassword"/>.
    /// </summary>
    public bool IsSecure { get; set; }
    public SecureString AppPassword { get; set; } = new();
    public bool StartMinimalGui { get; set; }
    public bool BlockPasswordReset { get; set; }

    public AppSettings()
    {
    }

    /// <summary>
    /// A copy to change without touching the stored instance; the password is copied too.
    /// </summary>
    public AppSettings(AppSettings other)
    {
        Language = other.Language;
        Display = other.Display;
        Migration = other.Migration;
        Startup = other.Startup;
        BlockShutdown = other.BlockShutdown;
        Popup = other.Popup;
        Minimize = other.Minimize;
        LastConnection = other.LastConnection;
        ShowFlyout = other.ShowFlyout;
        AllowMultiConnections = other.AllowMultiConnections;
        MinimizedStartup = other.MinimizedStartup;
        IsSecure = other.IsSecure;
        AppPassword = other.AppPassword.Copy();
        StartMinimalGui = other.StartMinimalGui;
        BlockPasswordReset = other.BlockPasswordReset;
    }

    /// <summary>
    /// Converts the settings into their stored form, the inverse of <see cref="AppSettingsDTO.ToAppSettings"/>.
    /// </summary>
    public AppSettingsDTO ToDTO()
    {
        return new AppSettingsDTO
        {
            Language = Language.ToString(),
            Display = Display.ToString(),
            Migration = Migration.ToString(),
            Startup = Startup.ToString(),
            BlockShutdown = BlockShutdown.ToString(),
            Popup = Popup.ToString(),
            Minimize = Minimize.ToString(),
            LastConnection = LastConnection,
            ShowFlyout = ShowFlyout.ToString(),
            AllowMultiConnections = AllowMultiConnections.ToString(),
            MinimizedStartup = MinimizedStartup.ToString(),
            IsSecure = IsSecure.ToString(),
            AppPassword = AppPassword.ConvertToUnsecureString(),
            StartMinimalGui = StartMinimalGui.ToString(),
            BlockPasswordReset = BlockPasswordReset.ToString()
        };
    }
}
