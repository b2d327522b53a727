/*
 * Replies to a request for a number of service log entries. The amount comes from the payload and
 * is passed to IServiceLogger.ReadAllLogDataAsync. The result goes back to the client as
 * CMD_SET_DB_LOG_LIST_BY_AMOUNT with a LOG_DATA_LIST payload. CanExecute is inherited from
 * BasePipeCommand.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Worker.Handler;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.NonElevated
{
    [SupportedOSPlatform("Windows")]
    internal class GetDbLogListByAmountCommand : BasePipeCommand, IPipeCommand
    {
        private readonly IServiceLogger _logger;
        private readonly AsyncPipeHandler _asyncPipeHandler;

        public GetDbLogListByAmountCommand(
            IServiceLogger serviceLogger,
            AsyncPipeHandler asyncPipeHandler)
        {
            _logger = serviceLogger;
            _asyncPipeHandler = asyncPipeHandler;
        }

        public async Task Execute(PipeCommand pipeCommand)
        {
            // Convert.ToInt32 accepts numeric values and numeric strings. Unparsable text or a
            // value outside the int range throws, and a null payload becomes 0.
            var amount = Convert.ToInt32(pipeCommand.DataObject!.Data);

            // Zero or negative amounts skip the logger but still answer with an empty array, so
            // the client still receives a reply. For example, an amount of -5 sends an empty list.
            if(amount <= 0)
            {
                var emptyList = Array.Empty<Logging.DTOs.LogDTO>();

                await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_SET_DB_LOG_LIST_BY_AMOUNT, PayloadTypes.LOG_DATA_LIST, emptyList);
            }
            else
            {
                var logDTOList = await _logger.ReadAllLogDataAsync(amount);

                await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_SET_DB_LOG_LIST_BY_AMOUNT, PayloadTypes.LOG_DATA_LIST, logDTOList);
            }
        }
    }
}
