/*
 * Answers a pipe request for the database log by reading up to 10000 entries from the service
 * logger and sending them back over the pipe as a log data list.
 */
using System.Collections.Generic;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Worker.Handler;

namespace Solvelia.SSLVPN.Worker.Commands.Elevated;

[SupportedOSPlatform("Windows")]
internal class GetDbLogListCommand : BasePipeCommand, IPipeCommand
{
    private readonly IServiceLogger _logger;
    private readonly AsyncPipeHandler _asyncPipeHandler;

    public GetDbLogListCommand(IServiceLogger serviceLogger, AsyncPipeHandler asyncPipeHandler)
    {
        _logger = serviceLogger;
        _asyncPipeHandler = asyncPipeHandler;
    }

    /// <summary>
    /// The incoming payload is not read. Like MultiDeleteConnectionCommand, this class does not
    /// override CanExecute, so the base class decides whether it runs.
    /// </summary>
    public async Task Execute(PipeCommand pipeCommand)
    {
        IEnumerable<LogDTO> logList = await _logger.ReadAllLogDataAsync(10000);

        await _asyncPipeHandler.SendPipeCommandAsync(
            CommandTypes.CMD_SET_DB_LOG_LIST,
            PayloadTypes.LOG_DATA_LIST,
            logList
        );
    }
}
