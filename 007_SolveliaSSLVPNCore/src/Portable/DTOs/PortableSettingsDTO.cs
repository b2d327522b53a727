/*
 * Flattens the application settings into a row of plain strings for storage in the portable
 * database, and rebuilds them. ToDTO writes each value through ToString, so booleans become "True"
 * or "False", the enums become their names, and the SecureString password becomes plain text.
 * ToAppSettings reverses this: a flag is true only when its string exactly equals bool.TrueString,
 * and the two private switch mappers turn language and display names back into enums, with a
 * fallback for unknown names.
 */
using Solvelia.SSLVPN.Models.Settings;
using System.ComponentModel.DataAnnotations; // Required for the Key attribute
using Solvelia.SSLVPN.Utilities;
using Solvelia.SSLVPN.Enumerations.Settings;

namespace Solvelia.SSLVPN.Core.Portable.DTOs
{
    /// <summary>
    /// Represents a portable settings DTO used for data transfer between modules or components.
    /// </summary>
    public class PortableSettingsDTO
    {
        /// <summary>
        /// ToDTO always writes Id 1, so every saved settings object uses the same key.
        /// </summary>
        [Key]
        public int Id { get; set; } = 1;
        public string Language { get; set; } = "English";
        public string Display { get; set; } = "Light";
        /// <summary>
        /// Each flag holds "True" or "False". The check in ToAppSettings is case-sensitive, so
        /// "true" is read back as false.
        /// </summary>
        public string BlockShutdown { get; set; } = bool.FalseString;
        public string Popup { get; set; } = bool.TrueString;
        public string Minimize { get; set; } = bool.FalseString;
        /// <summary>
        /// This is copied as is in both directions, with no conversion.
        /// </summary>
        public string LastConnection { get; set; } = string.Empty;
        public string AllowMultiConnections { get; set; } = bool.FalseString;
        public string MinimizedStartup { get; set; } = bool.FalseString;
        public string IsSecure { get; set; } = bool.FalseString;
        /// <summary>
        /// Holds the password as plain text, from ConvertToUnsecureString, and is turned back into
        /// a SecureString on read.
        /// </summary>
        public string AppPassword { get; set; } = string.Empty;
        /// <summary>
        /// The default is empty rather than "False", but ToAppSettings reads empty as false too.
        /// </summary>
        public string StartMinimalGui { get; set; } = string.Empty;

        /// <summary>
        /// Converts the AppSettings object to a PortableSettingsDTO object.
        /// </summary>
        /// <param name="appSettings">The AppSettings object to convert.</param>
        /// <returns>The converted PortableSettingsDTO object.</returns>
        public static PortableSettingsDTO? ToDTO(AppSettings appSettings)
        {
            // Id is set to 1 again here, so the key stays the same even on an object built by this
            // method.
            return new PortableSettingsDTO
            {
                Id = 1,
                Language = appSettings.Language.ToString(),
                Display = appSettings.Display.ToString(),
                BlockShutdown = appSettings.BlockShutdown.ToString(),
                Popup = appSettings.Popup.ToString(),
                Minimize = appSettings.Minimize.ToString(),
                LastConnection = appSettings.LastConnection,
                AllowMultiConnections = appSettings.AllowMultiConnections.ToString(),
                MinimizedStartup = appSettings.MinimizedStartup.ToString(),
                IsSecure = appSettings.IsSecure.ToString(),
                AppPassword = SecureStringConverter.ConvertToUnsecureString(appSettings.AppPassword),
                StartMinimalGui = appSettings.StartMinimalGui.ToString()
            };
        }

        /// <summary>
        /// Converts the current PortableSettingsDTO object to an AppSettings object.
        /// </summary>
        /// <returns>An AppSettings object representing the current PortableSettingsDTO.</returns>
        public AppSettings? ToAppSettings()
        {
            // Any flag string other than exactly "True" maps to false: for example "true", "" or
            // "1".
            return new AppSettings()
            {
                Language = GetCultureType(Language),
                Display = GetDisplayType(Display),
                BlockShutdown = BlockShutdown.Equals(bool.TrueString),
                Popup = Popup.Equals(bool.TrueString),
                Minimize = Minimize.Equals(bool.TrueString),
                LastConnection = LastConnection,
                AllowMultiConnections = AllowMultiConnections.Equals(bool.TrueString),
                MinimizedStartup = MinimizedStartup.Equals(bool.TrueString),
                IsSecure = IsSecure.Equals(bool.TrueString),
                AppPassword = SecureStringConverter.ConvertToSecureString(AppPassword),
                StartMinimalGui = StartMinimalGui.Equals(bool.TrueString)
            };
        }

        /// <summary>
        /// Reverses the enum name that ToDTO wrote. A name outside these three, such as "Français",
        /// falls back to System, although the property's default is "English".
        /// </summary>
        private static LanguageCulture GetCultureType(string language)
        {
            return language switch
            {
                "System" => LanguageCulture.System,
                "Deutsch" => LanguageCulture.Deutsch,
                "English" => LanguageCulture.English,
                _ => LanguageCulture.System
            };
        }

        /// <summary>
        /// An unknown name falls back to Light, which matches the property's default of "Light".
        /// </summary>
        private static DisplayMode GetDisplayType(string display)
        {
            return display switch
            {
                "System" => DisplayMode.System,
                "Dark" => DisplayMode.Dark,
                "Light" => DisplayMode.Light,
                _ => DisplayMode.Light
            };
        }
    }
}
