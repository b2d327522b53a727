using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Enumerations;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.Logging.Services;

/// <summary>
/// Database access behind the loggers. The Add and Remove methods report their outcome as a bool
/// rather than through exceptions in the signature.
/// </summary>
public interface IDbDataService
{
    /// <summary>
    /// Adds log data to the database.
    /// </summary>
    /// <param name="logData">Represents the data to be added. </param>
    /// <returns> <see cref="Task{TResult}"/> - <see cref="bool"/>. </returns>
    Task<bool> AddLogDataAsync(LogDTO logData);

    /// <summary>
    /// Retrieves log data from the database asynchronously.
    /// </summary>
    /// <returns> <see cref="IEnumerable<LogDTO>{TResult}"/> - that contains the log entries. </returns>
    Task<IEnumerable<LogDTO>> GetAllLogDataAsync(int limit = 10000);

    /// <summary>
    /// Removes all the data from the database.
    /// </summary>
    /// <returns> <see cref="Task{TResult}"/> - <see cref="bool"/>.</returns>
    Task<bool> RemoveLogDataAll();

    /// <summary>
    /// Removes the log data from database by connection ID.
    /// </summary>
    /// <param name="connectionId">The connection id of that should be removed. </param>
    /// <returns> <see cref="Task{TResult}"/> - <see cref="bool"/>. </returns>
    Task<bool> RemoveLogDataByConnection(string connectionId);

    /// <summary>
    /// Removes the Log data from database by log tag.
    /// </summary>
    /// <param name="tag">Log source tag (see <see cref="LogTag"/>)</param>
    /// <returns> <see cref="Task{TResult}"/> - <see cref="bool"/>. </returns>
    Task<bool> RemoveLogDataByTag(LogTag tag);

    /// <summary>
    /// Retrieves log entries from the database by log tag.
    /// </summary>
    /// <param name="tag"> Log source tag.</param>
    /// <returns> <see cref="IEnumerable<LogDTO>{TResult}"/> - that contains the log entries of database.</returns>
    Task<IEnumerable<LogDTO>> GetLogByTag(string tag);

    /// <summary>
    /// Retrieves log entries from the database by current local date.
    /// </summary>
    /// <param name="dateTime"> The date ot filter for.</param>
    /// <returns> <see cref="IEnumerable<LogDTO>{TResult}"/> - that contains the log entries that were generated today.</returns>
    Task<IEnumerable<LogDTO>> GetLogByDate(DateTime dateTime);

    /// <summary>
    /// Retrieves log entries from database by a given connection ID.
    /// </summary>
    /// <param name="connection"> The ID of the connection to retrieve log entries for.</param>
    /// <returns> <see cref="IEnumerable<LogDTO>{TResult}"/> - that contains connection corresponding log entries of database.</returns>
    Task<IEnumerable<LogDTO>> GetLogByConnection(string connection);

    /// <summary>
    /// Returns at most limit rows.
    /// </summary>
    Task<IEnumerable<LogDTO>> SelectLastRowsWithLimit(int limit);

    /// <summary>
    /// Open and close come as a pair. Callers that open a connection should close it again.
    /// </summary>
    Task OpenConnectionAsync();
    Task CloseConnectionAsync();
    /// <summary>
    /// Returns the number of stored entries.
    /// </summary>
    Task<int> CountAsync();
    /// <summary>
    /// Creates the database before other calls use it.
    /// </summary>
    Task CreateDatabaseAsync();
    /// <summary>
    /// Returns no count, unlike ILoggingDbContext.DeleteOldest.
    /// </summary>
    Task DeleteOldestAsync(int rows);
}
