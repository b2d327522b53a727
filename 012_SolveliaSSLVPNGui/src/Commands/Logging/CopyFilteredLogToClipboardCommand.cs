/*
 * Copies the log lines that currently pass the log view's filter to the clipboard, records a
 * success message on the log page state, then opens the message modal through the navigator.
 */
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages.Logging;
using Solvelia.SSLVPN.Gui.States;
using System.Windows;

namespace Solvelia.SSLVPN.Gui.Commands.Logging
{
    internal class CopyFilteredLogToClipboardCommand : BaseCommandAsync
    {
        private readonly LogPageState _pageState;
        private readonly LogsScrollViewerControlVm _logsScrollViewerControlVm;
        private readonly INavigator _openErrorModal;

        public CopyFilteredLogToClipboardCommand(LogPageState pageState, LogsScrollViewerControlVm logsScrollViewerControlVm, INavigator openErrorModal, Action<Exception> executingException) : base(executingException)
        {
            _pageState = pageState;
            _logsScrollViewerControlVm = logsScrollViewerControlVm;
            _openErrorModal = openErrorModal;
        }

        protected override async Task ExecuteAsync(object parameter)
        {
            // The lines are joined with the platform newline, so three lines give one string with
            // two line breaks, and an empty filter result puts an empty string on the clipboard.
            Clipboard.SetDataObject(String.Join(Environment.NewLine, _logsScrollViewerControlVm.GetCompleteLogFiltered()));
            await _pageState.SetErrorAsync(
                Gui.Enumerations.ErrorTypes.ERROR_SUCCESS,
                ApplicationResourceExtension.GetErrorString(ErrorCode.LOG_COPY_SUCCESS)
            );
            // The message is stored before the modal is opened, so the state already holds it when
            // navigation happens.
            _openErrorModal.Navigate();
        }
    }
}
