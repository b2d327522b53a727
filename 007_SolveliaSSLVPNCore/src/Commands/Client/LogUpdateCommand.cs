namespace Solvelia.SSLVPN.Core.Commands.Client;

using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Stores;

/// <summary>
/// Antwort aus dem Service das geholt werden soll.
/// Einlesen um es auch anzuzeigen
/// </summary>
internal class LogUpdateCommand(ILogsStore _logsStore) : PipeCommandBase
{
    /// <summary>
    /// Adds a single log entry from the service to the displayed list.
    /// </summary>
    protected override async Task ExecuteAsync(PipeCommand pipeCommand)
    {
        var log = Solvelia.SSLVPN.DataTransfere.Utilities.ReceiveHandler.Handle<LogDTO>(pipeCommand.DataObject.Data);

        ArgumentNullException.ThrowIfNull(log, nameof(log));

        await _logsStore.AddLogAsync(log);
    }
}
