using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Enumerations;
using Solvelia.SSLVPN.Logging.EventIDs;
using Solvelia.SSLVPN.Logging.Services;
using Solvelia.SSLVPN.Logging.Stores;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Solvelia.SSLVPN.Logging.Loggers;

/// <summary>
/// Stores each client entry through IDbDataService, adds it to the GUI's logs store and mirrors it
/// to the ILogger. The sync deletes wait for the data service on a pool thread.
/// </summary>
public class ClientLogger : LoggerBase, IClientLogger
{
    private readonly IDbDataService _dbDataService;
    private readonly ILogsStore _logsStore;
    private readonly ILogger _logger;

    public ClientLogger(IDbDataService dbDataService, ILogsStore logsStore, ILogger logger)
        : base(logger)
    {
        _dbDataService = dbDataService;
        _logsStore = logsStore;
        _logger = logger;
    }

    /// <summary>
    /// The store hears of an entry only when the data service reports it added.
    /// </summary>
    protected override async Task WriteLogAsync(LogDTO logData)
    {
        var logAdded = await _dbDataService.AddLogDataAsync(logData);
        if (logAdded)
        {
            await _logsStore.AddLogAsync(logData);
        }
    }

    public async Task LogInfo(string message, string optData = "")
    {
        try
        {
            await WriteLogAsync(new LogDTO(DateTime.Now, LogSeverity.Info, LogTag.Client, message, optData));
            _logger.LogInformation(ServiceLogEvents.Information, "{message}", message);
        }
        catch
        {
            _logger.LogWarning(ServiceLogEvents.Warning, "Failed log information data");
        }
    }

    public async Task LogWarning(string message, string optData = "")
    {
        try
        {
            await WriteLogAsync(new LogDTO(DateTime.Now, LogSeverity.Warning, LogTag.Client, message, optData));
            _logger.LogWarning(ServiceLogEvents.Warning, "{message}", message);
        }
        catch
        {
            _logger.LogWarning(ServiceLogEvents.Warning, "Failed log warning data");
        }
    }

    public async Task LogError(string message, string optData = "")
    {
        try
        {
            await WriteLogAsync(new LogDTO(DateTime.Now, LogSeverity.Error, LogTag.Client, message, optData));
            _logger.LogError(ServiceLogEvents.Error, "{message}", message);
        }
        catch
        {
            _logger.LogWarning(ServiceLogEvents.Warning, "Failed log error data");
        }
    }

    public async Task LogConnectionInfo(string message, string optData)
    {
        try
        {
            await WriteLogAsync(new LogDTO(DateTime.Now, LogSeverity.Info, LogTag.Connection, message, optData));
            _logger.LogInformation(ServiceLogEvents.Information, "{message}", message);
        }
        catch
        {
            _logger.LogInformation(ServiceLogEvents.Information, "{message}", message);
        }
    }

    public async Task LogConnectionWarning(string message, string optData)
    {
        try
        {
            await WriteLogAsync(new LogDTO(DateTime.Now, LogSeverity.Warning, LogTag.Connection, message, optData));
            _logger.LogWarning(ServiceLogEvents.Warning, "{message}", message);
        }
        catch
        {
            _logger.LogWarning(ServiceLogEvents.Warning, "{message}", message);
        }
    }

    public async Task LogConnectionError(string message, string optData)
    {
        try
        {
            await WriteLogAsync(new LogDTO(DateTime.Now, LogSeverity.Error, LogTag.Connection, message, optData));
            _logger.LogError(ServiceLogEvents.Error, "{message}", message);
        }
        catch
        {
            _logger.LogError(ServiceLogEvents.Error, "{message}", message);
        }
    }

    public async Task<IEnumerable<LogDTO>> ReadAllLogDataAsync(int limit = 10000)
    {
        return await _dbDataService.GetAllLogDataAsync(limit);
    }

    public void DeleteCompleteLog()
    {
        Task.Run(_dbDataService.RemoveLogDataAll).GetAwaiter().GetResult();
    }

    public void DeleteLogByTag(LogTag logTag)
    {
        Task.Run(() => _dbDataService.RemoveLogDataByTag(logTag)).GetAwaiter().GetResult();
    }

    public void DeleteLogByConnection(string connectionId)
    {
        Task.Run(() => _dbDataService.RemoveLogDataByConnection(connectionId)).GetAwaiter().GetResult();
    }

    /// <summary>
    /// The connection entries the logs store holds, oldest first.
    /// </summary>
    public List<LogDTO> GetConnectionsLogData()
    {
        return _logsStore.GetLogCollectionList().Where(log => log.Tag == LogTag.Connection).ToList();
    }

    /// <summary>
    /// Every entry the logs store holds, oldest first.
    /// </summary>
    public List<LogDTO> GetCompleteLog()
    {
        return _logsStore.GetLogCollectionList();
    }

    /// <summary>
    /// Creates or migrates the client database, waiting for it on a pool thread.
    /// </summary>
    public void InitLog()
    {
        Task.Run(_dbDataService.CreateDatabaseAsync).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Adds the client database's entries to the logs store one by one, so that a later UpdateList
    /// with the service's entries still loads.
    /// </summary>
    public async Task InitStoreAsync()
    {
        foreach (var log in await _dbDataService.GetAllLogDataAsync((int)LogMaxRowEnum.THOUSAND))
        {
            await _logsStore.AddLogAsync(log);
        }
    }
}
