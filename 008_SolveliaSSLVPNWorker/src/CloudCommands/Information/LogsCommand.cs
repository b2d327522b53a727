/*
 * Answers a cloud logs job. The payload is read as a filter list, a filter service is built from
 * it, and the filter's source decides where the log rows come from. Service logs are read from the
 * service logger and sent at once. Client logs are requested from the connected client over the
 * pipe; the reply arrives through the temporary store's ClientLogLoaded event, guarded by the base
 * class timeout. Connection filters use the service log when looking up the match value as a
 * system connection does not throw, and the client log otherwise. Both paths end in
 * SendFiltereLogList.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs;
using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Filters;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Logging.Services;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Stores;
using Solvelia.SSLVPN.Logging.Enumerations;
using Solvelia.SSLVPN.Cloud.Services;

namespace Solvelia.SSLVPN.Worker.CloudCommands.Information;

[SupportedOSPlatform("Windows")]
internal class LogsCommand : BaseCloudCommand, ICloudCommand
{
    private readonly IServiceLogger _serviceLogger;
    private readonly AsyncPipeHandler _asyncPipeHandler;
    private readonly TemporaryStore _temporaryStore;
    private readonly ServiceStore _serviceStore;

    private IFilterService? _filterService;
    /// <summary>
    /// Kept in fields because the client path finishes later, in OnLogLoaded or OnLogLoadedTimeout,
    /// after Execute has returned.
    /// </summary>
    private NotifyDTO? _notifyDTO;
    private JobReceivedDTO? _jobReceivedDTO;


    public LogsCommand(
        IServiceLogger serviceLogger,
        AsyncPipeHandler asyncPipeHandler,
        TemporaryStore temporaryStore,
        ServiceStore serviceStore,
        CloudStore cloudStore,
        ConnectionStore connectionStore
    ) : base(serviceLogger, cloudStore, connectionStore)
    {
        _serviceLogger = serviceLogger;
        _asyncPipeHandler = asyncPipeHandler;
        _temporaryStore = temporaryStore;
        _serviceStore = serviceStore;
    }

    /// <summary>
    /// Runs when the timer fires before the client log arrives; it unsubscribes first so a late
    /// reply is ignored, then reports TIMEOUT to the cloud.
    /// </summary>
    private async Task OnLogLoadedTimeout()
    {
        _temporaryStore.ClientLogLoaded -= OnLogLoaded;
        await _serviceLogger.LogError($"Failed send event, exception: 'Timeout.'");
        await SendJobError(_notifyDTO, _jobReceivedDTO, "TIMEOUT");
    }

    /// <summary>
    /// All three values must be set; a null filtered list, which results when no filter service
    /// exists, throws here and OnLogLoaded turns it into a job error.
    /// </summary>
    private async Task SendFiltereLogList(IEnumerable<FormattedLogDTO>? filteredLogList)
    {
        ArgumentNullException.ThrowIfNull(_notifyDTO, "SendFiltereLogList");
        ArgumentNullException.ThrowIfNull(_jobReceivedDTO, "SendFiltereLogList");
        ArgumentNullException.ThrowIfNull(filteredLogList, "SendFiltereLogList");

        var result = new LogsResponseDTO<FormattedLogDTO>
        {
            Logs = filteredLogList,
        };

        var response = new JobResponseDTO<LogsResponseDTO<FormattedLogDTO>>(_jobReceivedDTO, result)
        {
            Status = 200,
        };

        // The command is recorded in the cloud store only after the response send returns without
        // throwing.
        await SendJobResponse(response, _notifyDTO, _jobReceivedDTO);
        await UpdateCloudCommandAsync(_jobReceivedDTO);
    }

    /// <summary>
    /// Event handler, hence async void. Unsubscribing and stopping the timer first keeps a repeated
    /// event from running it again and stops the timeout from also reporting.
    /// </summary>
    private async void OnLogLoaded()
    {
        _temporaryStore.ClientLogLoaded -= OnLogLoaded;

        StopTimeouter();

        try
        {
            var loadedClientLog = _temporaryStore.LoadedClientLog;
            var filteredLogList = _filterService?.Filter(loadedClientLog);

            await SendFiltereLogList(filteredLogList);
        }
        catch (Exception ex)
        {
            await _serviceLogger.LogError($"Failed send client log to cloud, exception: '{ex.Message}'");
            await SendJobError(_notifyDTO, _jobReceivedDTO, ex.Message);
        }
        finally
        {
            // The filter service is disposed on the client path whether sending succeeded or
            // failed.
            _filterService?.Dispose();
        }
    }

    /// <summary>
    /// Throws CLIENT_NOT_CONNECTED when no client is attached. The handler and timer are set up
    /// before the request goes out, so a reply that arrives quickly is not missed.
    /// </summary>
    private async Task LoadClientLog()
    {
        if (!_serviceStore.ClientIsConnected)
        {
            throw new InvalidOperationException("CLIENT_NOT_CONNECTED");
        }

        _temporaryStore.ClientLogLoaded += OnLogLoaded;

        StartTimeouter(OnLogLoadedTimeout);

        await _asyncPipeHandler.SendPipeCommandAsync(
            CommandTypes.CMD_CLIENT_LOG_GET,
            PayloadTypes.INT_32,
            default(int)
        );
    }

    private async Task LoadServiceLog(IFilterService filterService)
    {
        // The 10000-row limit applies before filtering, so matching entries outside those rows are
        // not returned.
        var logList = await _serviceLogger.SelectLastRowsWithLimitAsync(10000);
        var filteredLogList = filterService.Filter(logList);

        await SendFiltereLogList(filteredLogList);
    }

    public async Task Execute(NotifyDTO notifyDTO, JobReceivedDTO jobReceivedDTO)
    {
        _notifyDTO = notifyDTO;
        _jobReceivedDTO = jobReceivedDTO;

        // A payload that deserializes to null throws SYSTEM_EXCEPTION.
        var filterList = JsonConvert.DeserializeObject<FilterList>(jobReceivedDTO.Payload.Data.ToString() ?? string.Empty)
            ?? throw new InvalidOperationException("SYSTEM_EXCEPTION");

        _filterService = FilterServiceFactory.Create(filterList);
        _filterService.Initialize();

        if (_filterService.FilterSource == LogTag.Service)
        {
            await LoadServiceLog(_filterService);
        }
        else if (_filterService.FilterSource == LogTag.Client)
        {
            await LoadClientLog();
        }
        else if (_filterService.FilterSource == LogTag.Connection)
        {
            // Key is true whenever the lookup did not throw, even when no connection matched.
            var result = SearchInSystemConnections(_filterService.Match);

            if (result.Key)
            {
                await LoadServiceLog(_filterService);
                return;
            }

            await LoadClientLog();
        }
        else
        {
            // Any other source throws to the caller without sending a job error.
            throw new InvalidOperationException("Invalid filter parameter.");
        }
    }
}
