/*
 * Removes log entries by LogTag through IServiceLogger.DeleteLogByTag and then reloads the log
 * data kept in ServiceStore. It uses the same delete-then-reload order as the other log delete
 * commands. Only elevated clients pass CanExecute.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Logging.Enumerations;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Stores;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.Elevated
{
    [SupportedOSPlatform("Windows")]
    internal class DeleteLogByTagCommand : BasePipeCommand, IPipeCommand
    {
        private readonly IServiceLogger _serviceLogger;
        private readonly ServiceStore _serviceStore;
        private readonly AsyncPipeHandler _asyncPipeHandler;

        public DeleteLogByTagCommand(IServiceLogger servicceLogger, ServiceStore serviceStore, AsyncPipeHandler asyncPipeHandler)
        {
            _serviceLogger = servicceLogger;
            _asyncPipeHandler = asyncPipeHandler;
            _serviceStore = serviceStore;
        }

        public override bool CanExecute()
        {
            return _asyncPipeHandler.ClientIsElevated;
        }

        public async Task Execute(PipeCommand pipeCommand)
        {
            // Unboxing requires the exact boxed type, so the payload must be a boxed long. It is
            // unboxed to long, narrowed to int and cast to the enum. A boxed int throws
            // InvalidCastException and a null payload throws NullReferenceException. For example,
            // a payload of 3L becomes LogTag value 3.
            LogTag logTag = (LogTag)(int)(long)pipeCommand.DataObject!.Data;
            await _serviceLogger.DeleteLogByTag(logTag);

            var logs = await _serviceLogger.ReadAllLogDataAsync(10000);
            await _serviceStore.InitializeLogData(logs);
        }
    }
}
