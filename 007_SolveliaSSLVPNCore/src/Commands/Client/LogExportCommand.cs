/*
 * Reads a sequence of LogDTO entries from a pipe command's payload and awaits the database
 * handler's export-data call with them. A null sequence throws first.
 */
namespace Solvelia.SSLVPN.Core.Commands.Client;

using System.Collections.Generic;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Logging.DTOs;

internal class LogExportCommand(IDatabaseHandler _databaseHandler) : PipeCommandBase
{
    protected override async Task ExecuteAsync(PipeCommand pipeCommand)
    {
        var logs = Solvelia.SSLVPN.DataTransfere.Utilities.ReceiveHandler.HandleArray<IEnumerable<LogDTO>>(pipeCommand.DataObject.Data);

        ArgumentNullException.ThrowIfNull(logs, nameof(logs));

        await _databaseHandler.GetExportDataAsync(logs);
    }
}
