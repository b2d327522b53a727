/*
 * Holds one log entry, the row type of the Logs set: key, timestamp, severity, tag, message and an
 * arguments string. It can render itself as one display line or convert to a FormattedLogDTO with
 * a derived source label and a Unix-seconds date.
 */
using Solvelia.SSLVPN.Logging.Enumerations;
using System;
using System.ComponentModel.DataAnnotations;

namespace Solvelia.SSLVPN.Logging.DTOs;

public record class LogDTO
{
    [Key]
    public int Id { get; set; }
    public DateTime Date { get; set; }
    public LogSeverity Severity { get; set; }
    public LogTag Tag { get; set; }
    public string Message { get; set; } = string.Empty;
    public string Arguments { get; set; } = string.Empty;

    /// <summary>
    /// Date is stamped with the local time when the entry is built, and arguments defaults to
    /// empty.
    /// </summary>
    public LogDTO(LogSeverity severity, LogTag tag, string message, string arguments = "")
    {
        Date = System.DateTime.Now;
        Severity = severity;
        Tag = tag;
        Message = message;
        Arguments = arguments;
    }

    public LogDTO(DateTime date, LogSeverity severity, LogTag tag, string message, string arguments)
    {
        Date = date;
        Severity = severity;
        Tag = tag;
        Message = message;
        Arguments = arguments;
    }

    public LogDTO() { }


    public string AsString()
    {
        string severity = Severity switch
        {
            LogSeverity.Info => "Info",
            LogSeverity.Warning => "Warning",
            LogSeverity.Error => "Error",
            _ => string.Empty
        };

        // Any value not named here, such as a cast integer 3, gives an empty tag and prints as
        // "[]".
        string tag = Tag switch
        {
            LogTag.All => "All",
            LogTag.Client => "Client",
            LogTag.Service => "Service",
            LogTag.Connection => "Connection",
            _ => string.Empty
        };

        return $"{Date} [{tag}] [{severity}] {Message}";
    }

    /// <summary>
    /// Only the Connection tag appends arguments, and only when shouldMatch is true. For example,
    /// arguments "abc" gives "Connection-abc", and otherwise "Connection". Other tags use the enum
    /// name.
    /// </summary>
    private static string GetSource(LogTag logTag, string arguments, bool shouldMatch)
    {
        if (logTag == LogTag.Connection)
        {
            if (!shouldMatch)
            {
                return "Connection";
            }

            return "Connection-" + arguments;
        }
        return logTag.ToString();
    }

    public FormattedLogDTO ConvertToFormattedLogDTO(bool shouldMatch)
    {
        // DateTimeOffset(Date) uses a zero offset for a Utc Date and the local offset for any
        // other Kind before counting seconds.
        return new FormattedLogDTO
        {
            Source = GetSource(Tag, Arguments, shouldMatch),
            Severity = Severity.ToString(),
            IsoDate = new DateTimeOffset(Date).ToUnixTimeSeconds(),
            Data = Message
        };
    }

}
