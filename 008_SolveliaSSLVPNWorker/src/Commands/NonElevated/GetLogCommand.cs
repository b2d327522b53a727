/*
 * Accepts log entries sent by the client and stores them as the client log in TemporaryStore. The
 * class implements IPipeCommand directly, and its CanExecute accepts every client.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Worker.Stores;

namespace Solvelia.SSLVPN.Worker.Commands.NonElevated
{
    internal class GetLogCommand : IPipeCommand
    {
        private readonly TemporaryStore _temporaryStore;

        public GetLogCommand(TemporaryStore temporaryStore)
        {
            _temporaryStore = temporaryStore;
        }

        public bool CanExecute()
        {
            return true;
        }

        public Task Execute(PipeCommand pipeCommand)
        {
            // A payload that decodes to null throws ArgumentNullException on the next line, so
            // TemporaryStore is left unchanged.
            var logs = ReceiveHandler.HandleArray<IEnumerable<LogDTO>>(pipeCommand.DataObject!.Data);
            ArgumentNullException.ThrowIfNull(logs, nameof(logs));

            // ToList enumerates the decoded entries once into a list before they are handed to
            // TemporaryStore.
            var logList = logs.ToList();

            _temporaryStore.InitializeClientLog(logList);

            return Task.CompletedTask;
        }
    }
}
