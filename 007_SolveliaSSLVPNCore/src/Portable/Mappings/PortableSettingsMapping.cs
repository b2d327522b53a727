/*
 * Converts application settings to and from a portable all-string form using two AutoMapper maps,
 * one in each direction. Outbound, every enum and flag is written as its ToString text and the
 * SecureString password is turned into plain text. Inbound, the strings are matched exactly and
 * case-sensitively to rebuild enums and flags, and the password is wrapped back into a
 * SecureString. The text written by the first map is therefore what the helper lookups and the
 * Equals checks must recognise.
 */
using AutoMapper;
using Solvelia.SSLVPN.Core.Portable.DTOs;
using Solvelia.SSLVPN.Enumerations.Settings;
using Solvelia.SSLVPN.Models.Settings;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.Core.Portable.Mappings
{
    internal class PortableSettingsMapping : Profile
    {
        /// <summary>
        /// Unknown text falls back to System, e.g. "german" or the empty string, so the System arm
        /// and the default arm give the same result.
        /// </summary>
        private static LanguageCulture GetCultureType(string language)
        {
            return language switch
            {
                "System" => LanguageCulture.System,
                "Deutsch" => LanguageCulture.Deutsch,
                "English" => LanguageCulture.English,
                _ => LanguageCulture.System,
            };
        }

        /// <summary>
        /// Unlike the language lookup, unrecognised text such as "dark" in lowercase yields Light
        /// rather than System.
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

        public PortableSettingsMapping()
        {
            // Flags are written as "True" or "False" and enums by member name, e.g. Display.Dark
            // becomes "Dark"; renaming an enum member changes this text and stops the inbound
            // lookups from matching it.
            CreateMap<AppSettings, PortableSettingsDTO>()
                .ForPath(dest => dest.Language, opt => opt.MapFrom(src => src.Language.ToString()))
                .ForPath(dest => dest.Display, opt => opt.MapFrom(src => src.Display.ToString()))
                .ForPath(dest => dest.BlockShutdown, opt => opt.MapFrom(src => src.BlockShutdown.ToString()))
                .ForPath(dest => dest.Popup, opt => opt.MapFrom(src => src.Popup.ToString()))
                .ForPath(dest => dest.Minimize, opt => opt.MapFrom(src => src.Minimize.ToString()))
                .ForPath(dest => dest.LastConnection, opt => opt.MapFrom(src => src.LastConnection.ToString()))
                .ForPath(dest => dest.AllowMultiConnections, opt => opt.MapFrom(src => src.AllowMultiConnections.ToString()))
                .ForPath(dest => dest.MinimizedStartup, opt => opt.MapFrom(src => src.MinimizedStartup.ToString()))
                .ForPath(dest => dest.IsSecure, opt => opt.MapFrom(src => src.IsSecure.ToString()))
                .ForPath(dest => dest.AppPassword, opt => opt.MapFrom(src => SecureStringConverter.ConvertToUnsecureString(src.AppPassword)))
                .ForPath(dest => dest.StartMinimalGui, opt => opt.MapFrom(src => src.StartMinimalGui.ToString()));

            // A flag reads as true only when its text equals bool.TrueString ("True") exactly, so
            // "true" or "1" give false; LastConnection is copied over unchanged.
            CreateMap<PortableSettingsDTO, AppSettings>()
                .ForPath(dest => dest.Language, opt => opt.MapFrom(src => GetCultureType(src.Language)))
                .ForPath(dest => dest.Display, opt => opt.MapFrom(src => GetDisplayType(src.Display)))
                .ForPath(dest => dest.BlockShutdown, opt => opt.MapFrom(src => src.BlockShutdown.Equals(bool.TrueString)))
                .ForPath(dest => dest.Popup, opt => opt.MapFrom(src => src.Popup.Equals(bool.TrueString)))
                .ForPath(dest => dest.Minimize, opt => opt.MapFrom(src => src.Minimize.Equals(bool.TrueString)))
                .ForPath(dest => dest.LastConnection, opt => opt.MapFrom(src => src.LastConnection))
                .ForPath(dest => dest.AllowMultiConnections, opt => opt.MapFrom(src => src.AllowMultiConnections.Equals(bool.TrueString)))
                .ForPath(dest => dest.MinimizedStartup, opt => opt.MapFrom(src => src.MinimizedStartup.Equals(bool.TrueString)))
                .ForPath(dest => dest.IsSecure, opt => opt.MapFrom(src => src.IsSecure.Equals(bool.TrueString)))
                .ForPath(dest => dest.AppPassword, opt => opt.MapFrom(src => SecureStringConverter.ConvertToSecureString(src.AppPassword)))
                .ForPath(dest => dest.StartMinimalGui, opt => opt.MapFrom(src => src.StartMinimalGui.Equals(bool.TrueString)));
        }
    }
}
