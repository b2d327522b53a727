/*
 * Answers a request for logs by reading the client logger's stored log data, then sending it back
 * over the pipe as a CMD_CLIENT_LOG_GET command with a log-data-list payload.
 */
namespace Solvelia.SSLVPN.Core.Commands.Cloud;

using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Logging.Loggers;

internal class GetLogCommand(IClientLogger _logger, IAsyncPipeHandler _asyncPipeClient) : PipeCommandBase
{
    protected override async Task ExecuteAsync(PipeCommand pipeCommand)
    {
        // Read log
        var logList = await _logger.ReadAllLogDataAsync(10_000);

        // Senden
        await _asyncPipeClient.SendPipeCommand(CommandTypes.CMD_CLIENT_LOG_GET, PayloadTypes.LOG_DATA_LIST, logList);
    }
}
