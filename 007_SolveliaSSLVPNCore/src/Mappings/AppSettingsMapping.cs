/*
 * Converts application settings in both directions between a transfer form that holds only strings
 * and a typed model, as an AutoMapper profile. On the way in, two lookup helpers turn the language
 * and display names into enum values. Each flag becomes a bool by comparing it exactly with
 * "True", and the password goes through SecureStringConverter. On the way out, the profile uses
 * enum and bool ToString and the reverse password converter. For the names the switches list, text
 * written out is read back to the same value. LastConnection is copied unchanged both ways.
 */
using AutoMapper;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Enumerations.Settings;
using Solvelia.SSLVPN.Models.Settings;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.Core.Mappings
{
    /// <summary>
    /// The maps are registered in the constructor, so any mapper configuration built with this
    /// profile gets both directions.
    /// </summary>
    internal class AppSettingsMapping : Profile
    {
        /// <summary>
        /// Maps a string representation of the language to its corresponding LanguageCulture enum value.
        /// </summary>
        private static LanguageCulture GetCultureType(string language) => language switch
        {
            "System" => LanguageCulture.System,
            "Deutsch" => LanguageCulture.Deutsch,
            "English" => LanguageCulture.English,
            _ => LanguageCulture.System,
        };

        /// <summary>
        /// Maps a string representation of the display mode to its corresponding DisplayMode enum value.
        /// </summary>
        private static DisplayMode GetDisplayType(string display) => display switch
        {
            "System" => DisplayMode.System,
            "Dark"   => DisplayMode.Dark,
            "Light"  => DisplayMode.Light,
            _        => DisplayMode.Light,
        };

        /// <summary>
        /// Flags are read with string Equals, which is ordinal and case-sensitive. So "true",
        /// "TRUE" or "1" map to false, and only "True" maps to true. bool.ToString writes "True" or
        /// "False", so values this profile writes read back correctly.
        /// </summary>
        public AppSettingsMapping()
        {
            // Unknown language text falls back to LanguageCulture.System, but unknown display text
            // falls back to DisplayMode.Light, not System. For example, "Blue" gives Light and
            // "dark" in lower case also gives Light.
            _ = CreateMap<AppSettingsDTO, AppSettings>()
                .ForPath(dest => dest.Language, opt => opt.MapFrom(src => GetCultureType(src.Language)))
                .ForPath(dest => dest.Display, opt => opt.MapFrom(src => GetDisplayType(src.Display)))
                .ForPath(dest => dest.Migration, opt => opt.MapFrom(src => src.Migration.Equals(bool.TrueString)))
                .ForPath(dest => dest.Startup, opt => opt.MapFrom(src => src.Startup.Equals(bool.TrueString)))
                .ForPath(dest => dest.BlockShutdown, opt => opt.MapFrom(src => src.BlockShutdown.Equals(bool.TrueString)))
                .ForPath(dest => dest.Popup, opt => opt.MapFrom(src => src.Popup.Equals(bool.TrueString)))
                .ForPath(dest => dest.Minimize, opt => opt.MapFrom(src => src.Minimize.Equals(bool.TrueString)))
                .ForPath(dest => dest.LastConnection, opt => opt.MapFrom(src => src.LastConnection))
                .ForPath(dest => dest.ShowFlyout, opt => opt.MapFrom(src => src.ShowFlyout.Equals(bool.TrueString)))
                .ForPath(dest => dest.AllowMultiConnections, opt => opt.MapFrom(src => src.AllowMultiConnections.Equals(bool.TrueString)))
                .ForPath(dest => dest.MinimizedStartup, opt => opt.MapFrom(src => src.MinimizedStartup.Equals(bool.TrueString)))
                .ForPath(dest => dest.IsSecure, opt => opt.MapFrom(src => src.IsSecure.Equals(bool.TrueString)))
                .ForPath(dest => dest.AppPassword, opt => opt.MapFrom(src => SecureStringConverter.ConvertToSecureString(src.AppPassword)))
                .ForPath(dest => dest.StartMinimalGui, opt => opt.MapFrom(src => src.StartMinimalGui.Equals(bool.TrueString)));
            
            // Enum ToString writes the member name, for example LanguageCulture.Deutsch becomes
            // "Deutsch", which is the exact case GetCultureType matches when reading.
            _ = CreateMap<AppSettings, AppSettingsDTO>()
                .ForPath(dest => dest.Language, opt => opt.MapFrom(src => src.Language.ToString()))
                .ForPath(dest => dest.Display, opt => opt.MapFrom(src => src.Display.ToString()))
                .ForPath(dest => dest.Migration, opt => opt.MapFrom(src => src.Migration.ToString()))
                .ForPath(dest => dest.Startup, opt => opt.MapFrom(src => src.Startup.ToString()))
                .ForPath(dest => dest.BlockShutdown, opt => opt.MapFrom(src => src.BlockShutdown.ToString()))
                .ForPath(dest => dest.Popup, opt => opt.MapFrom(src => src.Popup.ToString()))
                .ForPath(dest => dest.Minimize, opt => opt.MapFrom(src => src.Minimize.ToString()))
                .ForPath(dest => dest.LastConnection, opt => opt.MapFrom(src => src.LastConnection))
                .ForPath(dest => dest.ShowFlyout, opt => opt.MapFrom(src => src.ShowFlyout.ToString()))
                .ForPath(dest => dest.AllowMultiConnections, opt => opt.MapFrom(src => src.AllowMultiConnections.ToString()))
                .ForPath(dest => dest.MinimizedStartup, opt => opt.MapFrom(src => src.MinimizedStartup.ToString()))
                .ForPath(dest => dest.IsSecure, opt => opt.MapFrom(src => src.IsSecure.ToString()))
                .ForPath(dest => dest.AppPassword, opt => opt.MapFrom(src => SecureStringConverter.ConvertToUnsecureString(src.AppPassword)))
                .ForPath(dest => dest.StartMinimalGui, opt => opt.MapFrom(src => src.StartMinimalGui.ToString()));
        }
    }
}
