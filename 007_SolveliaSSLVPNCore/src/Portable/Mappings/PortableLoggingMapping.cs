/*
 * Maps logging event arguments onto log records through an AutoMapper profile, filling in the
 * local time at mapping, a severity taken from the numeric level, a fixed Portable tag, the
 * message, and the connection's Id as arguments.
 */
using System;
using AutoMapper;
using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Enumerations;

namespace Solvelia.SSLVPN.Core.Portable.Mappings
{
    internal class PortableLoggingMapping : Profile
    {
        /// <summary>
        /// Levels 3 and 4 become Warning and Error; any other value, e.g. 0 or 7, yields Info.
        /// </summary>
        private static LogSeverity GetSeverity(int logLevel)
        {
            return logLevel switch
            {
                3 => LogSeverity.Warning,
                4 => LogSeverity.Error,
                _ => LogSeverity.Info,
            };
        }

        public PortableLoggingMapping()
        {
            CreateMap<LoggingArgs, LogDTO>()
                .ForPath(dest => dest.Date, opt => opt.MapFrom(src => DateTime.Now))
                .ForPath(dest => dest.Severity, opt => opt.MapFrom(src => GetSeverity(src.LogLevel)))
                .ForPath(dest => dest.Tag, opt => opt.MapFrom(src => LogTag.Portable))
                .ForPath(dest => dest.Message, opt => opt.MapFrom(src => src.Msg))
                .ForPath(dest => dest.Arguments, opt => opt.MapFrom(src => src.Connection.Id));
        }
    }
}
