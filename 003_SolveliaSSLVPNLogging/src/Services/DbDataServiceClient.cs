using Microsoft.EntityFrameworkCore;
using Solvelia.SSLVPN.Logging.DbContexts;
using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Enumerations;
using Microsoft.Extensions.Logging;

namespace Solvelia.SSLVPN.Logging.Services;

/// <summary>
/// Client-side data service; reads use a fresh context per call, while writes are handed to the
/// shared write queue and run later on its worker thread.
/// </summary>
public class DbDataServiceClient: DbDataServiceBase, IDbDataService
{
    // Dependency Injection   
    private readonly IWriteQueueService _writeQueueService;
    private readonly ILoggingDbContextFactory _clientDbContextFactory;
    
    private readonly ILogger _logger;
    
    public DbDataServiceClient(IWriteQueueService writeQueueService, ILoggingDbContextFactory dbContextFactory, ILoggerFactory logger): base(dbContextFactory)
    {
        _writeQueueService = writeQueueService;
        _clientDbContextFactory = dbContextFactory;
        _logger = logger.CreateLogger("[Client]");
    }
    
    #region public members
    
    /// <summary>
    /// Attempts to add new LogData to the database.
    /// </summary>
    /// <param name="logData"><c>LogData</c> populated with data.</param>
    /// <returns>Task bool.</returns>
    public Task<bool> AddLogDataAsync(LogDTO logData)
    {
        try
        {
             // The write is only enqueued here, so true means queued, not saved; failures inside
             // the lambda are never seen by this method.
             _writeQueueService.EnqueueWrite( async context =>
             {
                context.Logs.Add(logData);   
                await context.SaveChangesAsync();
             });
        }
        catch (Exception)
        {
            _logger.LogWarning(@"Something went wrong, while adding LogData. This can happen, when creating a new Database.");
            return Task.FromResult(false);
        }
        return Task.FromResult(true);
    }
    
    /// <summary>
    /// Attempts to retrieve all existing LogData from the database.
    /// </summary>
    /// <returns><c>Task IEnumerable LogData.</c></returns>
    public async Task<IEnumerable<LogDTO>> GetAllLogDataAsync(int limit = 10000)
    {
        try
        {
            using var context = _clientDbContextFactory.CreateDbContext();
            // The whole table is loaded into memory before TakeLast keeps the newest rows, so cost
            // grows with table size regardless of limit; a limit of zero or less returns nothing.
            return (await context.Logs.ToListAsync()).TakeLast(limit);
        }
        catch (Exception)
        {
            _logger.LogError(@"Something went wrong, while getting all LogData");
            return Array.Empty<LogDTO>();
        }
    }
    
    /// <summary>
    /// Gets existing logs by <c>LogTag</c>
    /// </summary>
    /// <param name="tag">An instance of <c>LogTag</c></param>
    /// <returns>An <c>IEnumerable</c> of <c>LogDTO</c></returns>
    public async Task<IEnumerable<LogDTO>> GetLogByTag(string tag)
    {
        try
        {
            using var context = _clientDbContextFactory.CreateDbContext();
            // Filtering runs in memory after a full load; the tag enum is compared by its name,
            // ignoring case, so "client" and "Client" both match.
            return (await context.Logs.ToListAsync())
                .Where(logDTO => string.Equals(logDTO.Tag.ToString(), tag, StringComparison.OrdinalIgnoreCase));
        }
        catch (Exception ex)
        {
            _logger.LogError(new EventId(13003), "Failed selecting logs by tag. Exception: {ex}", ex.Message);
            return Array.Empty<LogDTO>();
        }
    }
    
    /// <summary>
    /// Gets existing logs by <c>DateTime</c>
    /// </summary>
    /// <param name="dateTime">An instance of <c>DateTime</c></param>
    /// <returns>An <c>IEnumerable</c> of <c>LogDTO</c></returns>
    public async Task<IEnumerable<LogDTO>> GetLogByDate(DateTime dateTime)
    {
        try
        {
            using var context = _clientDbContextFactory.CreateDbContext();
            // Exact DateTime equality, so only entries whose stored timestamp equals dateTime to
            // the tick are returned, not a whole day.
            return (await context.Logs.ToListAsync())
                .Where(logDTO => logDTO.Date.Equals(dateTime));
        }
        catch (Exception ex)
        {
            _logger.LogError(new EventId(13003), "Failed selecting logs by date. Exception: {ex}", ex.Message);
            return Array.Empty<LogDTO>();
        }
    }
    
    /// <summary>
    /// Gets existing logs by <c>ConnectionId</c>
    /// </summary>
    /// <param name="connectionId">An instance of <c>ConnectionId</c></param>
    /// <returns>An <c>IEnumerable</c> of <c>LogDTO</c></returns>
    public async Task<IEnumerable<LogDTO>> GetLogByConnection(string connectionId)
    {
        try
        {
            using var context = _clientDbContextFactory.CreateDbContext();
            // Matches only entries whose Date falls on today's calendar day and whose Arguments
            // equal connectionId; an entry with a null Arguments would throw and land in the
            // catch.
            return (await context.Logs.ToListAsync())
                .Where(logDTO => logDTO.Date.Date.Equals(DateTime.Today) && logDTO.Arguments.Equals(connectionId));
        }
        catch (Exception ex)
        {
            _logger.LogError(new EventId(13002), "Failed selecting daily logs for specific connection. Exception: {ex}", ex.Message);
            return Array.Empty<LogDTO>();
        }
    }
    
    /// <summary>
    /// Removes all the logs currently in the database.
    /// </summary>
    /// <returns><c>Task bool</c></returns>
    public async Task<bool> RemoveLogDataAll()
    {
        try
        {
            using var context = _clientDbContextFactory.CreateDbContext();
            // Passing the DbSet enumerates it, loading every row so each can be marked deleted;
            // returns false when the table was already empty.
            context.Logs.RemoveRange(context.Logs);
            return await context.SaveChangesAsync() > 0;
        }
        catch (Exception)
        {
            _logger.LogError(@"Something went wrong, while removing all LogData");
            return false;
        }
    }

    /// <summary>
    /// Attempts to remove existing log from the database.
    /// </summary>
    /// <param name="connectionId"><c>connectionId</c></param>
    /// <returns><c>Task bool</c></returns>
    public async Task<bool> RemoveLogDataByConnection(string connectionId)
    {
        try
        {
            using var context = _clientDbContextFactory.CreateDbContext();
            // Loads all rows into the change tracker first, so the following Where enumerates the
            // tracked entities and they are removed in one save.
            await context.Logs.ToListAsync();
            context.Logs.RemoveRange(context.Logs.Where(logDTO => logDTO.Arguments.Equals(connectionId)));
            return await context.SaveChangesAsync() > 0;
        }
        catch (Exception)
        {
            _logger.LogError(@"Something went wrong, while removing connection specific logs");
            return false;
        }
    }
    
    /// <summary>
    /// Attempts to remove existing log from the database.
    /// </summary>
    /// <param name="tag"><c>LogTag</c></param>
    /// <returns><c>Task bool</c></returns>
    public async Task<bool> RemoveLogDataByTag(LogTag tag)
    {
        try
        {
            using var context = _clientDbContextFactory.CreateDbContext();
            await context.Logs.ToListAsync();
            // Returns false when no entry carries the tag, since zero rows were deleted.
            context.Logs.RemoveRange(context.Logs.Where(logDataDTO => logDataDTO.Tag.Equals(tag)));
            return  await context.SaveChangesAsync() > 0;
        }
        catch (Exception)
        {
            _logger.LogError(@"Something went wrong, while removing log by tag");
            return false;
        }
    }
    
    /// <summary>
    /// Queries X amount of rows asynchronously from the Database.
    /// </summary>
    /// <param name="limit">Number of last rows to return.</param>
    /// <returns>Task IEnumerable LogData</returns>
    public async Task<IEnumerable<LogDTO>> SelectLastRowsWithLimit(int limit)
    {
        try
        {
            using var context = _clientDbContextFactory.CreateDbContext();
            // Same full load as GetAllLogDataAsync; only the last limit rows in storage order are
            // kept.
            return (await context.Logs.ToListAsync()).TakeLast(limit);
        }
        catch (Exception)
        {
            _logger.LogError(new EventId(13002),"Failed selecting last {limit} rows, reason: Db reader was null or had zero rows", limit);
            return await Task.FromResult(Enumerable.Empty<LogDTO>());
        }
    }
    
    #endregion public members
}
