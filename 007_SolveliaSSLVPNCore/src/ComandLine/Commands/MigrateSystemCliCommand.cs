/*
 * Administrator-only form of the migration command. It imports old-client connections with the
 * admin flag on, logs the results, clears the migration setting and the shared import state, and
 * exits with the success code.
 */
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Core.Utilities;
using Solvelia.SSLVPN.Core.Stores;

namespace Solvelia.SSLVPN.Core.ComandLine.Commands;
internal class MigrateSystemCliCommand(ILoggerFactory loggerFactory, IAppSettingsHandler appSettingsHandler, IConnectionHandler connectionHandler, IConnectionStore connectionStore)
    : MigrateBaseCliCommand(loggerFactory.CreateLogger<MigrateCliCommand>(), appSettingsHandler, connectionHandler, connectionStore), ICliCommand
{
    public bool CanExecute()
    {
        return IsAdmin;
    }

    public async Task Execute(CliOptions cliOption)
    {
        await MigrateConnectionsAsync(true);
        LogInformations();
        await UpdateAppSettingsAsync();
        ImportObject.Clear();

        CloseApplication((int)ExitCodes.Success);
    }
}
