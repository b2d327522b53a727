/*
 * Holds the application settings as strings for storage and turns them into a typed AppSettings
 * through ToAppSettings. A flag becomes true only when its stored text equals bool.TrueString. Two
 * private switch helpers map the language and display names to enums, and the password goes
 * through SecureStringConverter.
 */
using Solvelia.SSLVPN.Enumerations.Settings;
using Solvelia.SSLVPN.Models.Settings;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.DTOs
{
    /// <summary>
    /// Represents the stored form of the application settings, with every value kept as a string.
    /// </summary>
    public class AppSettingsDTO
    {
        /// <summary>
        /// Default is System. GetCultureType maps only the exact names System, Deutsch and English,
        /// and any other text also falls back to System.
        /// </summary>
        public string Language { get; set; } = "System";
        /// <summary>
        /// Default is Light, which is also what GetDisplayType returns for any name other than
        /// System, Dark or Light.
        /// </summary>
        public string Display { get; set; } = "Light";
        public string Migration { get; set; } = bool.FalseString;
        public string Startup { get; set; } = bool.FalseString;
        public string BlockShutdown { get; set; } = bool.FalseString;
        /// <summary>
        /// Popup and ShowFlyout are the only flags here that default to on. The others default to
        /// "False" or to an empty string, and both read as false.
        /// </summary>
        public string Popup { get; set; } = bool.TrueString;
        public string Minimize { get; set; } = bool.FalseString;
        public string LastConnection { get; set; } = string.Empty;
        public string ShowFlyout { get; set; } = bool.TrueString;
        public string AllowMultiConnections { get; set; } = bool.FalseString;
        public string MinimizedStartup { get; set; } = bool.FalseString;
        public string IsSecure { get; set; } = bool.FalseString;
        public string AppPassword { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to an empty string rather than "False", yet it still converts to false.
        /// </summary>
        public string StartMinimalGui { get; set; } = string.Empty;
        public string BlockPasswordReset { get; set; } = string.Empty;

        /// <summary>
        /// Converts the stored values into an <see cref="AppSettings"/> instance.
        /// </summary>
        /// <returns>The application settings.</returns>
        public AppSettings ToAppSettings()
        {
            // Each flag uses an ordinal, case-sensitive Equals, so "True" gives true while "true",
            // "1" or an empty string give false.
            return new AppSettings
            {
                Language = GetCultureType(),
                Display = GetDisplayType(),
                Migration = Migration.Equals(bool.TrueString),
                Startup = Startup.Equals(bool.TrueString),
                BlockShutdown = BlockShutdown.Equals(bool.TrueString),
                Popup = Popup.Equals(bool.TrueString),
                Minimize = Minimize.Equals(bool.TrueString),
                LastConnection = LastConnection,
                ShowFlyout = ShowFlyout.Equals(bool.TrueString),
                AllowMultiConnections = AllowMultiConnections.Equals(bool.TrueString),
                MinimizedStartup = MinimizedStartup.Equals(bool.TrueString),
                IsSecure = IsSecure.Equals(bool.TrueString),
                AppPassword = SecureStringConverter.ConvertToSecureString(AppPassword),
                StartMinimalGui = StartMinimalGui.Equals(bool.TrueString),
                BlockPasswordReset = BlockPasswordReset.Equals(bool.TrueString)
            };
        }

        private LanguageCulture GetCultureType()
        {
            return Language switch
            {
                "System" => LanguageCulture.System,
                "Deutsch" => LanguageCulture.Deutsch,
                "English" => LanguageCulture.English,
                _ => LanguageCulture.System
            };
        }

        private DisplayMode GetDisplayType()
        {
            return Display switch
            {
                "System" => DisplayMode.System,
                "Dark" => DisplayMode.Dark,
                "Light" => DisplayMode.Light,
                _ => DisplayMode.Light
            };
        }
    }
}
