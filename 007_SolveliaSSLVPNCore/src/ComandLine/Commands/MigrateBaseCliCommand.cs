/*
 * Moves connections from the old client's configuration directory into the current store, using
 * the import logic it inherits. Subclasses call MigrateConnectionsAsync first, then log the
 * results, then call UpdateAppSettingsAsync to clear the migration flag. The migration call fills
 * OldConfigs and ExistingConnections before any import runs.
 */
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Core.Exceptions;
using Solvelia.SSLVPN.Core.Local;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.Core.ComandLine.Commands;
internal class MigrateBaseCliCommand : ImportBaseCliCommand
{
    private readonly ILogger _logger;
    private readonly IAppSettingsHandler _appSettingsHandler;
    private readonly IConnectionStore _connectionStore;
    /// <summary>
    /// Null until MigrateConnectionsAsync runs; it then holds the old client's configurations in
    /// the order they are imported.
    /// </summary>
    protected List<Models.ExistingVpnConnection>? OldConfigs;

    public MigrateBaseCliCommand(ILogger logger, IAppSettingsHandler appSettingsHandler, IConnectionHandler connectionHandler, IConnectionStore connectionStore)
        : base(logger, connectionHandler)
    {
        _logger = logger;
        _appSettingsHandler = appSettingsHandler;
        _connectionStore = connectionStore;
    }

    /// <summary>
    /// Clears the Migration flag and saves it. Any failure is only logged as a warning, so it does
    /// not change the migration's result or exit code.
    /// </summary>
    protected async ValueTask UpdateAppSettingsAsync()
    {
        try
        {
            _appSettingsHandler.Initialize();
            _appSettingsHandler.Settings.Migration = false;
            await _appSettingsHandler.SetAppSettingsAsync(_appSettingsHandler.Settings);
        }
        catch (Exception exp)
        {
            _logger.LogWarning("Failed to update app settings after migration, exception: {ErrorMessage}", exp.Message);
        }
    }

    protected async Task MigrateConnectionsAsync(bool isAdminMigrations)
    {
        if (!Vpn2ConfigData.CheckOldClientConfigDir())
        {
            _logger.LogInformation("Old solvelia vpn directory was not found");
            throw new InvalidConnectionOperationException(ErrorCode.MIGRATION_CONNECTIONS_COULD_NOT_IMPORT);
        }

        // Existing connections come from the store here, not from InitializeConnectionsAsync as in
        // the system import.
        ExistingConnections = _connectionStore.Connections.Select(c => c.Connection);
        OldConfigs = Vpn2ConfigData.GetAllConfigurations();

        if (OldConfigs == null || OldConfigs.Count == 0)
        {
            _logger.LogInformation("No connection(s) found");
            throw new InvalidConnectionOperationException(ErrorCode.MIGRATION_CONNECTIONS_COULD_NOT_IMPORT);
        }

        _logger.LogInformation("{count} connection(s) found", OldConfigs.Count);
        _logger.LogInformation("Loaded existing connections");
        _logger.LogInformation("Starting migration");

        foreach (var existingConfig in OldConfigs)
        {
            await ImportSingleFileAsync(existingConfig.ConfigPath, isAdminMigrations);
        }
    }
}
