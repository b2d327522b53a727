/*
 * Shared import logic for command-line import commands. A subclass fills Configs with config file
 * paths and ExistingConnections with the current connections. It then calls ImportSingleFileAsync
 * for each file and LogInformations for a summary. Each file is named after its file name, made
 * unique against existing names, imported through the connection handler, and counted in
 * ImportObject as a success or a failure.
 */
using Microsoft.Extensions.Logging;

using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Utilities;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Core.ComandLine.Commands;

internal class ImportBaseCliCommand : CliCommandBase
{
    private readonly ILogger _logger;
    private readonly IConnectionHandler _connectionHandler;

    protected readonly ImportObject ImportObject;
    /// <summary>
    /// Set by subclasses before importing. ExistingConnections is read only for name checks and is
    /// not updated by the imports here.
    /// </summary>
    protected List<string> Configs = [];
    protected IEnumerable<Connection> ExistingConnections = [];

    public ImportBaseCliCommand(ILogger logger, IConnectionHandler connectionHandler)
    {
        _logger = logger;
        _connectionHandler = connectionHandler;
        ImportObject = new ImportObject();
    }

    protected void LogInformations()
    {
        _logger.LogInformation("Successfully imported {count} connection(s)", ImportObject.SuccessCount);
        if (ImportObject.FailedCount > 0)
        {
            _logger.LogWarning("Failed to import {count} connection(s)", ImportObject.FailedCount);
        }
    }

    /// <summary>
    /// If the uniqueness lookup throws, the error is logged and the bare file name is used, so
    /// naming never stops an import.
    /// </summary>
    private string GetConnectionName(string configPath)
    {
        try
        {
            string name = Path.GetFileNameWithoutExtension(configPath);
            HashSet<string> existingNames = ExistingConnections.Select(connection => connection.Name).ToHashSet();
            return ConfigReader.GetUniqueConnectionName(name, existingNames);
        }
        catch (Exception ex)
        {
            _logger.LogError("Failed get unique connection name '{ConfigFile}', exception: {ErrorMessage}", configPath, ex.Message);
            return Path.GetFileNameWithoutExtension(configPath);
        }
    }

    protected async Task ImportSingleFileAsync(string configPath, bool isAdmin)
    {
        try
        {
            string name = GetConnectionName(configPath);
            // Only a '.ovpn' extension, in any letter case, selects OpenVPN; every other file is
            // treated as WireGuard.
            ImportTypeEnum type = configPath.EndsWith(".ovpn", StringComparison.OrdinalIgnoreCase) ? ImportTypeEnum.Ovpn : ImportTypeEnum.Wireguard;
            var connection = await _connectionHandler.ImportConnectionAsync(type, configPath, name, isAdmin);
            ImportObject.SuccessNames.Add(connection.Name);
            _logger.LogInformation("Successfully imported configuration file '{Name}'", connection.Name);
        }
        catch (Exception ex)
        {
            // Failures are recorded by file name and swallowed, so one bad file does not stop the
            // loop over Configs.
            ImportObject.FailedNames.Add(Path.GetFileNameWithoutExtension(configPath));
            _logger.LogError("Failed to import configuration file '{ConfigFile}', exception: {ErrorMessage}", configPath, ex.Message);
        }
    }
}
