/*
 * Answers a request for the service log. The entries returned by IServiceLogger.GetAllLog are sent
 * back as a CMD_LOG_SET reply with a LOG_DATA_LIST payload. Unlike GetDbLogListByAmountCommand, no
 * amount is read from the payload or passed to the logger.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Worker.Handler;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.NonElevated
{
    [SupportedOSPlatform("Windows")]
    internal class GetLogListCommand : BasePipeCommand, IPipeCommand
    {
        private readonly IServiceLogger _serviceLogger;
        private readonly AsyncPipeHandler _asyncPipeHandler;

        public GetLogListCommand(IServiceLogger serviceLogger, AsyncPipeHandler asyncPipeHandler)
        {
            _serviceLogger = serviceLogger;
            _asyncPipeHandler = asyncPipeHandler;
        }

        public async Task Execute(PipeCommand pipeCommand)
        {
            var logList = await _serviceLogger.GetAllLog();
            await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_LOG_SET, PayloadTypes.LOG_DATA_LIST, logList);
        }
    }
}
