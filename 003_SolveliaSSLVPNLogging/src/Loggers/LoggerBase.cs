using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Logging.DTOs;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Solvelia.SSLVPN.Logging.Loggers;

/// <summary>
/// Shared base of the database loggers: LogAsync stores a ready entry through the derived write,
/// and the ILogger side passes straight to the wrapped logger without touching the database.
/// </summary>
public abstract class LoggerBase : ILogger
{
    private readonly ILogger _logger;

    protected LoggerBase(ILogger logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Stores one entry in the log database.
    /// </summary>
    protected abstract Task WriteLogAsync(LogDTO logData);

    /// <summary>
    /// Stores an entry with its own date, tag and severity. The copy leaves Id at 0, so an entry
    /// read from another log database (the service's) gets a new Id here instead of clashing.
    /// </summary>
    public async Task LogAsync(LogDTO logData)
    {
        await WriteLogAsync(logData with { Id = 0 });
    }

    public IDisposable? BeginScope<TState>(TState state) where TState : notnull
    {
        return _logger.BeginScope(state);
    }

    public bool IsEnabled(LogLevel logLevel)
    {
        return _logger.IsEnabled(logLevel);
    }

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        _logger.Log(logLevel, eventId, state, exception, formatter);
    }
}
