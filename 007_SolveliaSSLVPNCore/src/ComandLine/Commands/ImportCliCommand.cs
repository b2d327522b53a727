/*
 * Imports every config file from the directory given in Value0 as connections. It then logs a
 * success and failure summary, clears the counters and exits with code 0 whatever the per-file
 * results.
 */
using System.Text;

using Microsoft.Extensions.Logging;

using Solvelia.SSLVPN.Core.Utilities;

namespace Solvelia.SSLVPN.Core.ComandLine.Commands;

internal class ImportCliCommand : ImportBaseCliCommand, ICliCommand
{
    private readonly IConnectionHandler _connectionHandler;

    public ImportCliCommand(ILoggerFactory loggerFactory, IConnectionHandler connectionHandler)
        : base(loggerFactory.CreateLogger<ImportCliCommand>(), connectionHandler)
    {
        _connectionHandler = connectionHandler;
    }

    public bool CanExecute() => true;

    public async Task Execute(CliOptions cliOption)
    {
        ConfigReader.GetConfigFilesFromDirectory(Encoding.UTF8.GetString(cliOption.Value0), ref Configs);
        ExistingConnections = await _connectionHandler.InitializeConnectionsAsync();

        foreach (string config in Configs)
        {
            // isAdmin is always false here, and CanExecute lets any user run this command.
            await ImportSingleFileAsync(config, false);
        }
        LogInformations();
        ImportObject.Clear();
        CloseApplication(0);
    }
}
