/*
 * Clears the service log for an elevated client through IServiceLogger.DeleteCompleteLog. It then
 * reloads ServiceStore from the logger so the stored log data matches the log after the delete.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Stores;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.Elevated
{
    [SupportedOSPlatform("Windows")]
    internal class DeleteLogCommand : BasePipeCommand, IPipeCommand
    {
        private readonly IServiceLogger _serviceLogger;
        private readonly ServiceStore _serviceStore;
        private readonly AsyncPipeHandler _asyncPipeHandler;

        public DeleteLogCommand(IServiceLogger logger, ServiceStore serviceStore, AsyncPipeHandler asyncPipeHandler)
        {
            _serviceLogger = logger;
            _serviceStore = serviceStore;
            _asyncPipeHandler = asyncPipeHandler;
        }

        public override bool CanExecute()
        {
            return _asyncPipeHandler.ClientIsElevated;
        }

        public async Task Execute(PipeCommand pipeCommand)
        {
            // The payload of pipeCommand is not read, because the request alone is the whole
            // instruction.
            await _serviceLogger.DeleteCompleteLog();

            // Reloading with the amount 10000 replaces ServiceStore's log data with what the
            // logger returns after the delete. As a result, readers of the store do not keep
            // seeing the removed entries.
            var logs = await _serviceLogger.ReadAllLogDataAsync(10000);
            await _serviceStore.InitializeLogData(logs);
        }
    }
}
