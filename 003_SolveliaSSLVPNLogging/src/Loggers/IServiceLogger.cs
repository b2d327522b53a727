using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Enumerations;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.Logging.Loggers;

/// <summary>
/// Service-side logger that is also an ILogger. All of its reads and deletes are asynchronous.
/// </summary>
public interface IServiceLogger : IBaseLogger, ILogger
{
    /// <summary>
    /// Reads all log data from the database. By default, the maximum number of records to read is 10000.
    /// </summary>
    /// <param name="limit"> Maximum number of expected rows </param>
    /// <returns> <see cref="IEnumerable<LogDTO>"/> - that contains the log entries of the database.</returns>
    Task<IEnumerable<LogDTO>> ReadAllLogDataAsync(int limit = 10000);

    /// <summary>
    /// Takes the tag as text, unlike DeleteLogByTag, which takes a LogTag.
    /// </summary>
    Task<IEnumerable<LogDTO>> ReadLogByTag(string logTag);

    /// <summary>
    /// Retrieves log entries from the database that were generated within the current day.
    /// </summary>
    /// <returns> <see cref="IEnumerable<LogDTO>"/> - containing the log entries of the database.</returns>
    Task<IEnumerable<LogDTO>> ReadDailyLogData();

    /// <summary>
    /// Retrieves log data for a specific connection ID from the database.
    /// </summary>
    /// <param name="connectiodId">The connection ID of the connection for which log data is requested. </param>
    /// <returns>A task that represents the asynchronous operation that returns an enumerable collection of log DTOs containing the log data for the specified connection ID.</returns>
    Task<IEnumerable<LogDTO>> ReadDailyLogDataByConnection(string connectiodId);

    /// <summary>
    /// Cleares the entire log. 
    /// </summary>
    Task DeleteCompleteLog();

    /// <summary>
    /// Deletes all log entries with this source tag.
    /// </summary>
    Task DeleteLogByTag(LogTag logTag);

    /// <summary>
    /// Deletes all log entries with this connection tag.
    /// </summary>
    Task DeleteLogByConnection(string connectionId);

    /// <summary>
    /// Returns up to limit rows.
    /// </summary>
    Task<IEnumerable<LogDTO>> SelectLastRowsWithLimitAsync(int limit);

    /// <summary>
    /// Takes no limit, unlike ReadAllLogDataAsync.
    /// </summary>
    Task<IEnumerable<LogDTO>> GetAllLog();

    /// <summary>
    /// Returns the number of stored entries.
    /// </summary>
    Task<int> GetLogEntryCountAsync();
    /// <summary>
    /// Nullable because a subscriber is not required. Handlers receive the entry itself.
    /// </summary>
    event Action<LogDTO>? LogDataAdded;
}
