/*
 * Passes the LogDTO sequence read from a pipe command's payload to the logs store's UpdateList and
 * awaits it.
 */
namespace Solvelia.SSLVPN.Core.Commands.Client;

using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Stores;

/// <summary>
/// Liste aktualisieren
/// </summary>
internal class LogSetCommand(ILogsStore _logsStore) : PipeCommandBase
{
    protected override async Task ExecuteAsync(PipeCommand pipeCommand)
    {
        var logs = Solvelia.SSLVPN.DataTransfere.Utilities.ReceiveHandler.HandleArray<IEnumerable<LogDTO>>(pipeCommand.DataObject.Data);

        // A null sequence throws before the store is touched.
        ArgumentNullException.ThrowIfNull(logs, nameof(logs));

        await _logsStore.UpdateList(logs);
    }
}
