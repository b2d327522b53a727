/*
 * Reads, writes and deletes rows in the logging database's Logs set. Writes are handed to the
 * write-queue service as delegates that take a context, while reads and deletions each create
 * their own context from the factory and dispose it when the method ends. Most read methods load
 * the whole Logs table into memory and then filter it or take its last rows there. Most methods
 * catch failures, log them and return false or an empty sequence instead of throwing. The base
 * class uses the same factory for migration, connection handling and trimming.
 */
using System.IO;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Logging.DbContexts;
using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Enumerations;
using Solvelia.SSLVPN.Logging.EventIDs;

namespace Solvelia.SSLVPN.Logging.Services;

/// <summary>
/// The factory goes to the base class and is also kept in a field here, so both use the same
/// factory instance.
/// </summary>
public class DbDataService(
    IWriteQueueService writeQueueService,
    ILoggingDbContextFactory dbContextFactory,
    ILoggerFactory logger)
    : DbDataServiceBase(dbContextFactory), IDbDataService
{
    private readonly IWriteQueueService _writeQueueService = writeQueueService;
    private readonly ILoggingDbContextFactory _serviceDbContextFactory = dbContextFactory;
    /// <summary>
    /// Every log entry from this class is written under the category name "[Service]".
    /// </summary>
    private readonly ILogger _logger = logger.CreateLogger("[Service]");

    public async ValueTask CloseDbConnection()
    {
        try
        {
            using var context = _serviceDbContextFactory.CreateDbContext();
            // The context is disposed right after closing, and a failure is logged with only its
            // exception message.
            await context.CloseConnectionAsync();
        }
        catch (Exception e)
        {
            _logger.LogError("Something went wrong, while closing the Db connection, exception: '{ex}'"
                , e.Message);
        }
    }

    public Task<bool> AddLogDataAsync(LogDTO logData)
    {
        try
        {
            // The delegate captures logData and is handed to the queue, so a true result means
            // EnqueueWrite returned, not that the row was saved.
            _writeQueueService.EnqueueWrite(async context =>
            {
                context.Logs.Add(logData);
                await context.SaveChangesAsync();
            });

            return Task.FromResult(true);
        }
        catch (Exception)
        {
            // This catch only covers exceptions thrown by EnqueueWrite itself.
            _logger.LogWarning("Something went wrong, while adding LogData. This can happen, when creating a new Database."); //Important
            return Task.FromResult(false);
        }
    }

    public async Task<int> GetLogEntryCountAsync()
    {
        // No try/catch here, so database errors reach the caller.
        using var context = _serviceDbContextFactory.CreateDbContext();

        return await context.Logs.CountAsync();
    }

    private static void OnChanged(object sender, FileSystemEventArgs e)
    {
        switch (e.ChangeType)
        {
            default:
                break;
        }
    }

    public async Task<IEnumerable<LogDTO>> GetAllLogDataAsync(int limit = 10000)
    {
        try
        {
            using var context = _serviceDbContextFactory.CreateDbContext();

            // The whole table is loaded first, and TakeLast then keeps the last limit rows in
            // query order; for example, 12,000 rows with the default 10,000 returns rows 2,001 to
            // 12,000.
            var data = await context.Logs.ToListAsync();

            return data.TakeLast(limit);
        }
        catch (Exception)
        {
            _logger.LogError("Something went wrong, while getting all LogData");

            return Array.Empty<LogDTO>();
        }
    }

    public async Task<IEnumerable<LogDTO>> GetLogByTag(string tag)
    {
        try
        {
            using var context = _serviceDbContextFactory.CreateDbContext();

            var logData = await context.Logs.ToListAsync();

            // The match compares each entry's enum name text with tag, so tag must equal the
            // member name exactly, including case.
            return logData.Where(logDTO => logDTO.Tag.ToString().Equals(tag));
        }
        catch (Exception e)
        {
            _logger.LogError(ServiceLogEvents.Error, "Failed selecting logs by tag. Exception: {ex}", e.Message);

            return Array.Empty<LogDTO>();
        }
    }

    public async Task<IEnumerable<LogDTO>> GetLogByDate(DateTime dateTime)
    {
        try
        {
            using var context = _serviceDbContextFactory.CreateDbContext();

            var logData = await context.Logs.ToListAsync();

            // DateTime.Equals compares ticks, so only entries with exactly this timestamp match,
            // not every entry from the same day.
            return logData.Where(logDTO => logDTO.Date.Equals(dateTime));
        }
        catch (Exception e)
        {
            _logger.LogError(ServiceLogEvents.Error, "Failed getting log by date. Exception: {ex}", e.Message);

            return Array.Empty<LogDTO>();
        }
    }

    public async Task<IEnumerable<LogDTO>> GetLogByConnection(string connectionId)
    {
        try
        {
            using var context = _serviceDbContextFactory.CreateDbContext();

            var logData = await context.Logs.ToListAsync();

            // The entry must be dated today by the local clock and its Arguments must equal
            // connectionId exactly.
            return logData.Where(logDTO => 
                       logDTO.Date.Date.Equals(DateTime.Today)
                       && logDTO.Arguments.Equals(connectionId)
                   );
        }
        catch (Exception e)
        {
            _logger.LogError(ServiceLogEvents.Warning, "Failed selecting daily logs for specific connection. Exception: {ex}", e.Message);

            return Array.Empty<LogDTO>();
        }
    }

    public async Task<bool> RemoveLogDataAll()
    {
        try
        {
            using var context = _serviceDbContextFactory.CreateDbContext();

            // Passing the set itself loads every row into the context and marks each one as
            // deleted; an empty table returns false, the same result as a failure.
            context.Logs.RemoveRange(context.Logs);

            return await context.SaveChangesAsync() > 0;

        }
        catch (Exception)
        {
            _logger.LogError("Something went wrong, while removing LogData");

            return false;
        }
    }

    public async Task<bool> RemoveLogDataByConnection(string connectionId)
    {
        try
        {
            using var context = _serviceDbContextFactory.CreateDbContext();

            // EF translates the Where into the query, so only matching rows are loaded and marked
            // as deleted.
            context.Logs.RemoveRange(context.Logs.Where(logDTO => logDTO.Arguments.Equals(connectionId)));

            return await context.SaveChangesAsync() > 0;
        }
        catch (Exception)
        {
            _logger.LogError("Something went wrong, while removing connection specific logs");

            return false;
        }
    }

    public async Task<bool> RemoveLogDataByTag(LogTag tag)
    {
        try
        {
            using var context = _serviceDbContextFactory.CreateDbContext();

            context.Logs.RemoveRange(context.Logs.Where(logDataDTO => logDataDTO.Tag.Equals(tag)));

            // True only if at least one row was deleted.
            return await context.SaveChangesAsync() > 0;
        }
        catch (Exception)
        {
            _logger.LogError("Something went wrong, while removing log by tag");

            return false;
        }
    }

    public async Task<IEnumerable<LogDTO>> SelectLastRowsWithLimit(int limit)
    {
        try
        {
            using var context = _serviceDbContextFactory.CreateDbContext();

            var query = await context.Logs.ToListAsync();

            // A limit of zero or less gives an empty result, and a limit larger than the row count
            // returns every row.
            var limitedData = query.TakeLast(limit);

            return limitedData;
        }
        catch (Exception)
        {
            _logger.LogError(ServiceLogEvents.Warning, "Failed selecting last {limit} rows, reason: Db reader was null or had zero rows", limit);

            return await Task.FromResult(Enumerable.Empty<LogDTO>());
        }
    }
}
