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
        // The connectors log info as 2, warnings as 3 and errors as 4; every other level reports
        // as Error.
        return logLevel switch
        {
            3 => LogSeverity.Warning,
            2 => LogSeverity.Info,
            _ => LogSeverity.Error,
        };
    }
}
