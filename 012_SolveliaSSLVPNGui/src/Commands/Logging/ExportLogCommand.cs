/*
 * Exports the log to a file the user chooses. ExecuteAsync shows a save dialog, stores the chosen
 * path on the log page state, subscribes to the database handler's export events and starts the
 * export. The result arrives later through OnExportReceived or OnExportError, which unsubscribe,
 * write a success or failure message to the page state and open the message modal. A cancelled
 * dialog ends the run with its own message, and no events are subscribed in that case.
 */
using Microsoft.Win32;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using System.Windows;

namespace Solvelia.SSLVPN.Gui.Commands.Logging
{
    internal class ExportLogCommand : BaseCommandAsync
    {
        private readonly LogPageState _logPageState;
        private readonly IDatabaseHandler _databaseHandler;
        private readonly INavigator _openErrorModal;

        public ExportLogCommand(IDatabaseHandler databaseHandler, LogPageState logPageState, INavigator openErrorModal, Action<Exception> exception) : base(exception)
        {
            _databaseHandler = databaseHandler;
            _logPageState = logPageState;
            _openErrorModal = openErrorModal;
        }

        private void RegisterEvents()
        {
            Executing = true;
            _databaseHandler.ExportReceivedEvent += OnExportReceived;
            _databaseHandler.ExportErrorEvent += OnExportError;
        }

        private void UntergisterEvents()
        {
            Executing = false;
            _databaseHandler.ExportReceivedEvent -= OnExportReceived;
            _databaseHandler.ExportErrorEvent -= OnExportError;
        }

        /// <summary>
        /// The row count reported by the handler goes into the success text, so 42 gives
        /// Successfully exported '42' rows.
        /// </summary>
        private async void OnExportReceived(string message, int logsCount)
        {
            UntergisterEvents();
            await _logPageState.SetErrorAsync(
                ErrorTypes.ERROR_SUCCESS,
                $"Successfully exported '{logsCount}' rows."
            );
            _openErrorModal.Navigate();
        }

        private async void OnExportError()
        {
            UntergisterEvents();
            await _logPageState.SetErrorAsync(
                ErrorTypes.ERROR_FAILURE,
                "Failed export log."
            );
            _openErrorModal.Navigate();
        }

        private bool OpenFileDialog()
        {
            const string filter = "All Files (*.*)|*.*";

            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Title = "Solvelia VPN Client",
                Filter = filter,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                FileName = $"sp_ssl_vpn-{DateTimeOffset.UtcNow.ToUnixTimeSeconds()}.log"
            };

            // ShowDialog returns bool?, so comparing with true treats both false and null as a
            // cancel. The main window is passed as the dialog's owner.
            if (saveFileDialog.ShowDialog(Application.Current.MainWindow) == true)
            {
                _logPageState.ExportPath = saveFileDialog.FileName;
                return true;
            }
            return false;
        }

        protected override async Task ExecuteAsync(object parameter)
        {
            if (!OpenFileDialog())
            {
                // A cancel is reported as ERROR_UNKNOWN and returns before any subscription, so
                // Executing is left untouched.
                await _logPageState.SetErrorAsync(
                    ErrorTypes.ERROR_UNKNOWN,
                    "Export canceled."
                );
                _openErrorModal.Navigate();
                return;
            }

            // This is reached only when the dialog returned true with an empty file name. The
            // throw happens before subscribing, so no handlers stay attached.
            if (String.IsNullOrEmpty(_logPageState.ExportPath))
            {
                throw new InvalidOperationException("Log path was not provided.");
            }

            // Subscribing before HandleExport starts means a result raised during that call is
            // still caught.
            RegisterEvents();
            await _databaseHandler.HandleExport(_logPageState.ExportPath);
        }
    }
}
