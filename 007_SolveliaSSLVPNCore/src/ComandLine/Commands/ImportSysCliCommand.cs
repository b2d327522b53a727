/*
 * Imports every configuration file found in a directory as a system-wide connection, for
 * administrators only. It then logs the results, clears the shared import state and exits with the
 * success code.
 */
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Core.Utilities;
using System.Text;

namespace Solvelia.SSLVPN.Core.ComandLine.Commands;
internal class ImportSysCliCommand(ILoggerFactory loggerFactory,IConnectionHandler connectionHandler) : ImportBaseCliCommand(loggerFactory.CreateLogger<ImportSysCliCommand>(), connectionHandler), ICliCommand
{
    public readonly IConnectionHandler _connectionHandler = connectionHandler;
    public bool CanExecute()
    {
        return IsAdmin;
    }
    public async Task Execute(CliOptions cliOption)
    {

        // Value0 holds the directory path as UTF-8 bytes, and the matching files are added to the
        // inherited Configs list.
        ConfigReader.GetConfigFilesFromDirectory(Encoding.UTF8.GetString(cliOption.Value0), ref Configs);
        ExistingConnections = await _connectionHandler.InitializeConnectionsAsync();
        foreach (var item in Configs)
        {
            await ImportSingleFileAsync(item, true);
        }

        LogInformations();
        ImportObject.Clear();
        CloseApplication((int)ExitCodes.Success);
    }
}
