using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Enumerations;

namespace Solvelia.SSLVPN.Worker.Mappers;

/// <summary>
/// Converts client log events into cloud log entries tagged as client logs.
/// </summary>
internal static class LogMapper
{
    public static LogDTO Map(LoggingArgs src)
    {
        return new LogDTO
        {
            Date = DateTime.Now,
            Severity = GetSeverity(src.LogLevel),
            Tag = LogTag.Client,
            Message = src.Msg,
            Arguments = src.Connection.Id
        };
    }

    private static LogSeverity GetSeverity(int logLevel)
    {
        // Only 3 and 4 have their own severities; every other level, including debug-style ones,
        // reports as Error.
        return logLevel switch
        {
            4 => LogSeverity.Warning,
            3 => LogSeverity.Info,
            _ => LogSeverity.Error,
        };
    }
}
