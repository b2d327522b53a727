/*
 * Stores log entries through IDbDataService, mirrors them to a Microsoft.Extensions.Logging
 * logger, and reads or deletes stored entries through the same service. Each Log* method builds a
 * LogDTO stamped with local time, a severity and a Service or Connection tag, hands it to
 * WriteLogAsync, and then writes the message to the logger. The Log* methods, the delete methods
 * and SelectLastRowsWithLimitAsync catch failures and turn them into logger output. The other read
 * methods and the count let exceptions reach the caller.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Enumerations;
using Solvelia.SSLVPN.Logging.Services;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Solvelia.SSLVPN.Logging.Loggers;

public class ServiceLogger : LoggerBase, IServiceLogger
{
    private readonly IDbDataService _dbDataService;
    private readonly ILogger _logger;

    /// <summary>
    /// Handlers run synchronously inside the awaiting Log* call. A handler that throws lands in
    /// that method's catch, and the logger line after the write is then skipped.
    /// </summary>
    public event Action<LogDTO>? LogDataAdded;

    public ServiceLogger(IDbDataService dbDataService, ILogger logger)
        : base(logger)
    {
        _dbDataService = dbDataService;
        _logger = logger;
    }

    protected override async Task WriteLogAsync(LogDTO logData)
    {
        // A false result means nothing was stored. No event is raised and nothing is thrown, so
        // the caller still writes its logger line.
        var logAdded = await _dbDataService.AddLogDataAsync(logData);
        if (logAdded)
        {
            LogDataAdded?.Invoke(logData);
        }
    }

    public async Task<IEnumerable<LogDTO>> GetAllLog()
    {
        // The limit is fixed at 500 rows, unlike ReadAllLogDataAsync, which defaults to 10000.
        return await _dbDataService.GetAllLogDataAsync(500);
    }

    public async Task LogInfo(string message, string optData = "")
    {
        try
        {
            // If storing or an event handler throws, the next line never runs, and only the
            // generic failure text below is written.
            await WriteLogAsync(new LogDTO(DateTime.Now, LogSeverity.Info, LogTag.Service, message, optData));
            _logger.LogInformation(13001, "{message}", message);
        }
        catch
        {
            _logger.LogWarning(13002, "Failed log information data");
        }
    }

    public async Task LogWarning(string message, string optData = "")
    {
        try
        {
            await WriteLogAsync(new LogDTO(DateTime.Now, LogSeverity.Warning, LogTag.Service, message, optData));
            _logger.LogWarning(13002, "{message}", message);
        }
        catch
        {
            _logger.LogWarning(13002, "Failed log warning data");
        }
    }

    public async Task LogError(string message, string optData = "")
    {
        try
        {
            await WriteLogAsync(new LogDTO(DateTime.Now, LogSeverity.Error, LogTag.Service, message, optData));
            _logger.LogWarning(13002, "{message}", message);
        }
        catch
        {
            _logger.LogWarning(13002, "Failed log error data");
        }
    }

    public async Task LogConnectionInfo(string message, string optData)
    {
        try
        {
            await WriteLogAsync(new LogDTO(DateTime.Now, LogSeverity.Info, LogTag.Connection, message, optData));
            _logger.LogInformation(13001, "{message}", message);
        }
        catch
        {
            // Unlike the Service-tagged methods, this catch writes the original message. The
            // logger output therefore looks the same whether or not storage succeeded.
            _logger.LogInformation(13001, "{message}", message);
        }
    }

    public async Task LogConnectionWarning(string message, string optData)
    {
        try
        {
            await WriteLogAsync(new LogDTO(DateTime.Now, LogSeverity.Warning, LogTag.Connection, message, optData));
            _logger.LogWarning(13002, "{message}", message);
        }
        catch
        {
            _logger.LogWarning(13002, "{message}", message);
        }
    }

    public async Task LogConnectionError(string message, string optData)
    {
        try
        {
            await WriteLogAsync(new LogDTO(DateTime.Now, LogSeverity.Error, LogTag.Connection, message, optData));
            _logger.LogWarning(13002, "{message}", message);
        }
        catch
        {
            // LogConnectionError's catch is the only place that uses event id 13003.
            _logger.LogWarning(13003, "{message}", message);
        }
    }

    public async Task<IEnumerable<LogDTO>> ReadAllLogDataAsync(int limit = 10000)
    {
        return await _dbDataService.GetAllLogDataAsync(limit);
    }

    public async Task<IEnumerable<LogDTO>> ReadLogByTag(string logTag)
    {
        return await _dbDataService.GetLogByTag(logTag);
    }

    public async Task<IEnumerable<LogDTO>> ReadDailyLogData()
    {
        // DateTime.Today is midnight of the current local date. The range matched against it is
        // decided by GetLogByDate.
        return await _dbDataService.GetLogByDate(DateTime.Today);
    }

    public async Task<IEnumerable<LogDTO>> ReadDailyLogDataByConnection(string connectiodId)
    {
        // Only the connection id is passed here, with no date, so any per-day limit would come
        // from GetLogByConnection.
        return await _dbDataService.GetLogByConnection(connectiodId);
    }

    public async Task DeleteCompleteLog()
    {
        try
        {
            await _dbDataService.RemoveLogDataAll();
        }
        catch (Exception e)
        {
            // Only the exception message is logged, with no stack trace, and the error is
            // swallowed. Callers cannot tell a failed delete from a successful one.
            _logger.LogWarning(13002,
                "Error occured, exception: '{ex}'", e.Message);
        }
    }

    public async Task DeleteLogByTag(LogTag logTag)
    {
        try
        {
            await _dbDataService.RemoveLogDataByTag(logTag);
        }
        catch (Exception e)
        {
            _logger.LogWarning(13002,
                "Error occured, exception: '{ex}'", e.Message);
        }
    }

    public async Task DeleteLogByConnection(string connectionId)
    {
        try
        {
            await _dbDataService.RemoveLogDataByConnection(connectionId);
        }
        catch (Exception e)
        {
            _logger.LogWarning(13002,
                "Error occured, exception: '{ex}'", e.Message);
        }
    }

    public async Task<IEnumerable<LogDTO>> SelectLastRowsWithLimitAsync(int limit)
    {
        try
        {
            return await _dbDataService.SelectLastRowsWithLimit(limit);
        }
        catch (Exception e)
        {
            _logger.LogWarning(13002,
                "Error occured, exception: '{ex}'", e.Message);
            // On failure, callers get an empty sequence, which looks the same as a table with no
            // rows.
            return await Task.FromResult(Enumerable.Empty<LogDTO>());
        }
    }

    /// <summary>
    /// Gets the number of log entries
    /// </summary>
    public async Task<int> GetLogEntryCountAsync()
    {
        // There is no try here, so a data-service failure propagates to the caller.
        return await _dbDataService.CountAsync();
    }
}
