/*
 * Deletes the service log entries of one connection and then refreshes the cached log. The
 * connection name comes from the pipe payload, IServiceLogger.DeleteLogByConnection removes the
 * entries, and the log data read back from the logger replaces what ServiceStore holds. CanExecute
 * restricts the command to elevated clients.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Stores;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.Elevated
{
    [SupportedOSPlatform("Windows")]
    internal class DeleteLogByConnectionCommand : BasePipeCommand, IPipeCommand
    {
        private readonly IServiceLogger _serviceLogger;
        private readonly ServiceStore _serviceStore;
        private readonly AsyncPipeHandler _asyncPipeHandler;

        public DeleteLogByConnectionCommand(IServiceLogger serviceLogger,
            ServiceStore serviceStore,
            AsyncPipeHandler asyncPipeHandler)
        {
            _serviceLogger = serviceLogger;
            _serviceStore = serviceStore;
            _asyncPipeHandler = asyncPipeHandler;
        }

        public override bool CanExecute()
        {
            return _asyncPipeHandler.ClientIsElevated;
        }

        public async Task Execute(PipeCommand pipeCommand)
        {
            // A null payload throws InvalidOperationException; any other payload is used through
            // its string form.
            var connectionName = pipeCommand.DataObject.Data?.ToString() ?? throw new InvalidOperationException(nameof(DeleteLogByConnectionCommand));
            await _serviceLogger.DeleteLogByConnection(connectionName);

            // Reading again after the delete keeps ServiceStore consistent with the logger. The
            // value 10000 is passed as the amount, the same value the other delete commands use.
            var logs = await _serviceLogger.ReadAllLogDataAsync(10000);
            await _serviceStore.InitializeLogData(logs);
        }
    }
}
