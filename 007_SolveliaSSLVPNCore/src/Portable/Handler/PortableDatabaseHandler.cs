using System.Threading.Tasks;
using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Loggers;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Solvelia.SSLVPN.Core.Portable.Handler
{
    /// <summary>
    /// Represents a class for handling database-related operations.
    /// </summary>
    public class PortableDatabaseHandler : IDatabaseHandler
    {
        #region Private-Fields

        /// <summary>
        /// Represents a client logger used for logging in the database handler.
        /// </summary>
        private readonly IClientLogger _clientLogger;

        /// <summary>
        /// Represents an object that holds the file path for exporting data.
        /// </summary>
        private readonly StringBuilder _exportDataPath = new StringBuilder();

        /// <summary>
        /// Represents an instance of the IExportData interface that used to export data from log to csv file.
        /// </summary>
        private readonly IExportData _exportData;

        /// <summary>
        /// Represents a flag indicating whether the export operation is currently loading.
        /// </summary>
        private bool _exportIsLoading = false;

        /// <summary>
        /// Represents a flag indicating whether the copy operation is currently loading.
        /// </summary>
        private bool _copyIsLoading = false;

        #endregion Private-Fields


        #region Public-Events

        /// <summary>
        /// Represents an event that is triggered when an error occurs during the export process.
        /// </summary>
        public event Action? ExportErrorEvent;

        /// <summary>
        /// Represents an event that is triggered when export data is received.
        /// </summary>
        public event Action<string, int>? ExportReceivedEvent;

        /// <summary>
        /// Represents an event that is triggered when an error occurs during the copy process.
        /// </summary>
        public event Action? CopyErrorEvent;

        /// <summary>
        /// Represents an event handler for the "CopyReceivedEvent".
        /// </summary>
        public event Action<IEnumerable<string>>? CopyReceivedEvent;

        #endregion Public-Events


        #region Public-Constructors

        /// <summary>
        /// Portable DataBaseHandler
        /// </summary>
        /// <param name="clientLogger"></param>
        /// <param name="exportData"></param>
        public PortableDatabaseHandler(
            IClientLogger clientLogger,
            IExportData exportData)
        {
            _clientLogger = clientLogger;
            _exportData = exportData;
        }

        #endregion Public-Constructors


        #region Private-Methods

        private void HandleExportReceived(string? returnVal, int count)
        {
            if (string.IsNullOrEmpty(returnVal))
            {
                ExportReceivedEvent?.Invoke($"Exported {count} rows to '{_exportDataPath}'", count);
            }
            else
            {
                ExportErrorEvent?.Invoke();
            }
        }

        private void HandleCopyReceived(IEnumerable<string> logDataList)
        {
            if (logDataList.Any())
            {
                CopyReceivedEvent?.Invoke(logDataList);
            }
            else
            {
                CopyErrorEvent?.Invoke();
            }
        }

        private async ValueTask InternalHandleExportAsync(string path)
        {
            List<LogDTO>? logs = null;

            try
            {
                _exportDataPath.Append(path);

                IEnumerable<LogDTO> logsList = await _clientLogger.ReadAllLogDataAsync(10000);
                logs = [.. logsList.OrderByDescending(item => item.Date)];

                string? exportState = _exportData.ExportLog(_exportDataPath.ToString(), logs);
                HandleExportReceived(exportState, logs.Count);
            }
            catch
            {
                ExportErrorEvent?.Invoke();
            }
            finally
            {
                _exportDataPath.Clear();
                logs?.Clear();
                _exportIsLoading = false;
            }
        }

        private async ValueTask InternalHandleCopyAsync()
        {
            try
            {
                IEnumerable<LogDTO> logsList = await _clientLogger.ReadAllLogDataAsync(10000);

                IEnumerable<string> logDataList = logsList
                                                    .OrderByDescending(item => item.Date)
                                                    .Take(1000)
                                                    .Select(log => log.AsString());

                HandleCopyReceived(logDataList);
            }
            catch
            {
                ExportErrorEvent?.Invoke();
            }
            finally
            {
                _copyIsLoading = false;
            }
        }

        #endregion Private-Methods


        #region Portable support for IDataBaseHandler

        /// <summary>
        /// Handles the export process asynchronously.
        /// </summary>
        /// <param name="path">The path where the export will be saved.</param>
        public async Task HandleExport(string path)
        {
            if (!_exportIsLoading)
            {
                _exportIsLoading = true;
                await InternalHandleExportAsync(path);
            }
        }

        /// <summary>
        /// Retrieves the export data asynchronously from the log data list.
        /// </summary>
        /// <param name="logDataList">The list of log data.</param>
        public Task GetExportDataAsync(IEnumerable<LogDTO> logDataList)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Handles the copy to clipboard operation.
        /// </summary>
        public async Task HandleCopyToClipboard()
        {
            if (!_copyIsLoading)
            {
                _copyIsLoading = true;
                await InternalHandleCopyAsync();
            }
        }

        /// <summary>
        /// Retrieves the copy data asynchronously from the log data list.
        /// </summary>
        /// <param name="logDataList">The list of log data.</param>
        public Task GetCopyDataAsync(IEnumerable<LogDTO> logDataList)
        {
            return Task.CompletedTask;
        }

        #endregion Portable support for IDataBaseHandler
    }
}
