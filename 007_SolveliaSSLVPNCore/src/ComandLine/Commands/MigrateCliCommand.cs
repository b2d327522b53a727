/*
 * Migrates old-client connections for the current user, and any user may run it. It imports with
 * the admin flag off, logs the results, clears the migration setting and the import state, then
 * exits with the success code.
 */
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Core.Utilities;
using Solvelia.SSLVPN.Core.Stores;

namespace Solvelia.SSLVPN.Core.ComandLine.Commands;

internal class MigrateCliCommand(ILoggerFactory loggerFactory, IAppSettingsHandler appSettingsHandler, IConnectionHandler connectionHandler, IConnectionStore connectionStore)
    : MigrateBaseCliCommand(loggerFactory.CreateLogger<MigrateCliCommand>(), appSettingsHandler, connectionHandler, connectionStore), ICliCommand
{
    public bool CanExecute()
    {
        return true;
    }

    public async Task Execute(CliOptions cliOption)
    {
        await MigrateConnectionsAsync(false);
        LogInformations();
        await UpdateAppSettingsAsync();
        ImportObject.Clear();

        CloseApplication((int)ExitCodes.Success);
    }
}
