/*
 * Copies the full log to the clipboard through the database handler's event-based interface.
 * ExecuteAsync subscribes to the copy-result and copy-error events and then starts the copy.
 * Whichever handler fires first unsubscribes both, records a success or failure message on the log
 * page state and opens the message modal. Executing therefore stays true from subscription until a
 * result event arrives, not only while ExecuteAsync runs.
 */
using System.Collections.Generic;
using System.Windows;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Commands.Logging
{
    internal class CopyLogToClipboardCommand : BaseCommandAsync
    {
        private readonly LogPageState _pageState;
        private readonly IDatabaseHandler _databaseHandler;
        private readonly INavigator _openErrorModal;

        public CopyLogToClipboardCommand(IDatabaseHandler databaseHandler, LogPageState pageState, INavigator openErrorModal, Action<Exception> executingException) : base(executingException)
        {
            _pageState = pageState;
            _databaseHandler = databaseHandler;
            _openErrorModal = openErrorModal;
        }

        private void RegisterEvents()
        {
            // Executing is cleared only in UntergisterEvents, so it covers the wait for the
            // database event as well as the call itself.
            Executing = true;
            _databaseHandler.CopyReceivedEvent += OnCopyReceived;
            _databaseHandler.CopyErrorEvent += OnCopyError;
        }

        private void UntergisterEvents()
        {
            Executing = false;
            _databaseHandler.CopyReceivedEvent -= OnCopyReceived;
            _databaseHandler.CopyErrorEvent -= OnCopyError;
        }

        private async void OnCopyReceived(IEnumerable<string> list)
        {
            // Unsubscribing first keeps the next run's subscription from stacking on this one and
            // clears Executing before the message is shown.
            UntergisterEvents();

            Clipboard.SetDataObject(String.Join(Environment.NewLine, list));
            await _pageState.SetErrorAsync(
                ErrorTypes.ERROR_SUCCESS,
                ApplicationResourceExtension.GetErrorString(ErrorCode.LOG_COPY_SUCCESS)
            );
            _openErrorModal.Navigate();
        }

        private async void OnCopyError()
        {
            UntergisterEvents();
            await _pageState.SetErrorAsync(
                ErrorTypes.ERROR_FAILURE,
                "Failed to copy log."
            );
            _openErrorModal.Navigate();
        }

        protected override async Task ExecuteAsync(object parameter)
        {
            // Subscribing before HandleCopyToClipboard starts means a result raised during that
            // call is still caught.
            RegisterEvents();
            await _databaseHandler.HandleCopyToClipboard();
        }
    }
}
