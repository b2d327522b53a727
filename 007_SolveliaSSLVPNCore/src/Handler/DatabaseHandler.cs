/*
 * Exports or copies log entries by merging rows received from the pipe with rows read from the
 * client logger, newest first, and reports the outcome through events. HandleExport and
 * HandleCopyToClipboard only send a pipe request and set a busy flag. GetExportDataAsync and
 * GetCopyDataAsync finish the work with the received rows and reset that flag in finally. The
 * export path is held between the request and its completion.
 */
using System.Text;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Loggers;

namespace Solvelia.SSLVPN.Core.Handler;

internal class DatabaseHandler : IDatabaseHandler
{
    #region Declaration

    private readonly IClientLogger _clientLogger;
    private readonly IAsyncPipeHandler _asyncPipe;
    private readonly IExportData _exportData;

    /// <summary>
    /// While a flag is true, further requests of that kind are ignored. Only the finally block of
    /// the matching Get method sets it back to false.
    /// </summary>
    private bool _exportIsLoading;
    private bool _copyIsLoading;

    public event Action ExportErrorEvent;
    public event Action<string, int> ExportReceivedEvent;
    public event Action CopyErrorEvent;
    public event Action<IEnumerable<string>> CopyReceivedEvent;

    /// <summary>
    /// The path is appended rather than assigned, so it must be cleared after every export, or the
    /// next path would be concatenated onto it.
    /// </summary>
    private readonly StringBuilder _exportDataPath = new StringBuilder();

    #endregion Declaration

    #region Constructor

    public DatabaseHandler(IClientLogger clientLogger,
                           IAsyncPipeHandler asyncPipe,
                           IExportData exportData)
    {
        _clientLogger = clientLogger;
        _asyncPipe = asyncPipe;
        _exportData = exportData;
    }

    #endregion Constructor

    #region Methods

    #region Export

    /// <summary>
    /// A null or empty result from ExportLog means success; any other string raises
    /// ExportErrorEvent without its text. Example: null with count 42 reports "Exported 42 rows to
    /// '&lt;path&gt;'".
    /// </summary>
    private void HandleExportReceived(string returnVal, int count)
    {
        if (string.IsNullOrEmpty(returnVal))
        {
            ExportReceivedEvent?.Invoke($"Exported {count} rows to '{_exportDataPath}'", count);
            return;
        }

        ExportErrorEvent?.Invoke();
    }

    public async Task GetExportDataAsync(IEnumerable<LogDTO> logDataList)
    {
        List<LogDTO> logs = null;

        try
        {
            // The merged list is sorted by Date descending. Unlike the copy path, it is not
            // truncated.
            var logRows = await _clientLogger.ReadAllLogDataAsync(10000);

            logs = logDataList.Concat(logRows)
                              .OrderByDescending(item => item.Date)
                              .ToList();

            var response = _exportData.ExportLog(_exportDataPath.ToString(), logs);
            HandleExportReceived(response, logs.Count);
        }
        catch
        {
            // Any exception, including one from a null logDataList or a failed read, is reported
            // only as an error event.
            ExportErrorEvent?.Invoke();
        }
        finally
        {
            // Cleanup runs on success and on failure, so the next export starts with an empty path
            // and an unlocked flag.
            _exportDataPath.Clear();
            logs?.Clear();

            _exportIsLoading = false;
        }
    }

    public async Task HandleExport(string path)
    {
        if (!_exportIsLoading)
        {
            _exportIsLoading = true;
            _exportDataPath.Append(path);
            await _asyncPipe.SendPipeCommand(CommandTypes.CMD_GET_DB_LOG_LIST, PayloadTypes.STRING, string.Empty);
        }
    }

    #endregion Export

    #region CopyToClipboard

    private void HandleCopyReceived(IEnumerable<string> logDataList)
    {
        // Any() is checked first, so an empty result raises CopyErrorEvent instead of
        // CopyReceivedEvent.
        if (!logDataList.Any())
        {
            CopyErrorEvent?.Invoke();
            return;
        }

        CopyReceivedEvent?.Invoke(logDataList);
    }

    public async Task GetCopyDataAsync(IEnumerable<LogDTO> logDataList)
    {
        try
        {
            var logRows = await _clientLogger.ReadAllLogDataAsync(1000);

            // The query is deferred and is only enumerated inside HandleCopyReceived. Exceptions
            // from sorting or AsString therefore still land in this try. At most 1000 strings
            // result.
            var logs = logDataList.Concat(logRows)
                                  .OrderByDescending(item => item.Date)
                                  .Take(1000)
                                  .Select(log => log.AsString());

            HandleCopyReceived(logs);
        }
        catch
        {
            CopyErrorEvent?.Invoke();
        }
        finally
        {
            _exportDataPath.Clear();

            _copyIsLoading = false;
        }
    }

    public async Task HandleCopyToClipboard()
    {
        if (!_copyIsLoading)
        {
            _copyIsLoading = true;
            // Requests 1000 entries as an Int32 payload, matching the Take(1000) cap applied on
            // the copy side.
            await _asyncPipe.SendPipeCommand(CommandTypes.CMD_GET_DB_LOG_LIST_BY_AMOUNT, PayloadTypes.INT_32, 1000);
        }
    }

    #endregion CopyToClipboard

    #endregion Methods
}
