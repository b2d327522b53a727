/*
 * Turns a pipe command's payload into one LogDTO and passes it to the client logger to be written.
 */
namespace Solvelia.SSLVPN.Core.Commands.Client;

using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Loggers;

/// <summary>
/// Einzelne Antwort zum schreiben
/// </summary>
internal class ClientLogWriteCommand(IClientLogger _clientLogger) : PipeCommandBase
{
    protected override async Task ExecuteAsync(PipeCommand pipeCommand)
    {
        // If the payload yields no LogDTO, InvalidOperationException ends the command before
        // anything is logged.
        var logDTO = Solvelia.SSLVPN.DataTransfere.Utilities.ReceiveHandler.Handle<LogDTO>(pipeCommand.DataObject.Data)
            ?? throw new InvalidOperationException("Invalid service command object");

        await _clientLogger.LogAsync(logDTO);
    }
}
