using System;
using System.Runtime.InteropServices;
using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Enumerations;
using Solvelia.SSLVPN.EventArguments;
using AutoMapper;

namespace Solvelia.SSLVPN.Worker.Mappings;

/// <summary>
/// mapping
/// </summary>
/// <seealso cref="AutoMapper.Profile" />
internal class LoggingMapping : Profile
{
	/// <summary>
	/// Gets the severity.
	/// </summary>
	/// <param name="logLevel">The log level.</param>
	/// <returns></returns>
	private static LogSeverity GetSeverity(int logLevel)
	{
		// Only levels 3 and 4 get their own severity; every other value, negative or unknown,
		// falls through to Debug.
		return logLevel switch
		{
			3 => LogSeverity.Info,
			4 => LogSeverity.Error,
			_ => LogSeverity.Debug,
		};
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="LoggingMapping"/> class.
	/// </summary>
	public LoggingMapping()
	{
		// Date is the local time at mapping, not when the event was raised. Arguments reads
		// Connection.Id, so a null Connection makes this map throw.
		CreateMap<LoggingArgs, LogDTO>()
			.ForPath(dest => dest.Date, opt => opt.MapFrom(src => DateTime.Now))
			.ForPath(dest => dest.Severity, opt => opt.MapFrom(src => GetSeverity(src.LogLevel)))
			.ForPath(dest => dest.Tag, opt => opt.MapFrom(src => LogTag.WorkerService))
			.ForPath(dest => dest.Message, opt => opt.MapFrom(src => src.Msg))
			.ForPath(dest => dest.Arguments, opt => opt.MapFrom(src => src.Connection.Id));
	}
}
