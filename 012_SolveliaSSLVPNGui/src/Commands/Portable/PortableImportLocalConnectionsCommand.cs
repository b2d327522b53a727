/*
 * Imports VPN configuration files from the portable store's local configuration directory, then
 * reloads saved settings and connections and navigates to the main layout. ExecuteAsync runs the
 * import only when the constructor flag is set. The import first fills Configs with file paths and
 * loads ExistingConnections, then imports each file in turn, recording names in ImportObject.
 */
using System.IO;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Core.Utilities;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.PortableCommandContextWrapper;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Commands.Portable;

internal class PortableImportLocalConnectionsCommand : PortableBaseCommand
{
    private readonly IClientLogger _logger;
    private readonly IPortableStore _store;
    private readonly IConnectionHandler _connectionHandler;
    private readonly INavigator _mainLayoutNavigator;
    /// <summary>
    /// This is created once per command instance and is not cleared in this class, so success and
    /// failure names add up across repeated executions.
    /// </summary>
    private readonly ImportObject ImportObject = new();
    private readonly bool _isImport;
    private List<string> Configs = new();
    private IEnumerable<Connection> ExistingConnections = Array.Empty<Connection>();

    public PortableImportLocalConnectionsCommand(PortableCommandConnectionContextWrapper portbaleCommandConnectionContextWrapper,
        PortableCommandImportContextWrapper portableCommandImportContextWrapper,
        Action<Exception> executingException,
        INavigator mainLayoutNavigator,
        bool isImport) : base(portbaleCommandConnectionContextWrapper.ConnectionStore,
        portbaleCommandConnectionContextWrapper.ConnectionHandler,
        portableCommandImportContextWrapper.AppSettingsHandler,
        portableCommandImportContextWrapper.ApplicationStore,
        executingException)
    {
        _logger = portableCommandImportContextWrapper.ClientLogger;
        _store = portableCommandImportContextWrapper.PortableStore;
        _connectionHandler = portbaleCommandConnectionContextWrapper.ConnectionHandler;
        _mainLayoutNavigator = mainLayoutNavigator;
        _isImport = isImport;
    }

    /// <summary>
    /// Files ending in ".ovpn" in any letter case are imported as OpenVPN, and every other file as
    /// WireGuard. The name set is built only from connections loaded before the import started, so
    /// names imported earlier in the same run are not part of it.
    /// </summary>
    protected async Task ImportSingleFileAsync(string config, bool isAdmin)
    {
        try
        {
            var connection = await _connectionHandler.ImportConnectionAsync(
                config.EndsWith(".ovpn", StringComparison.OrdinalIgnoreCase) ? ImportTypeEnum.Ovpn : ImportTypeEnum.Wireguard,
                config,
                ConfigReader.GetUniqueConnectionName(
                    Path.GetFileNameWithoutExtension(config),
                    new HashSet<string>(ExistingConnections.Select(connection => connection.Name), StringComparer.OrdinalIgnoreCase)
                ),
                isAdmin
            );

            ImportObject.SuccessNames.Add(connection.Name);
            _logger.LogInformation("Successfully imported configuration file '{Name}'", connection.Name);
        }
        catch (Exception ex)
        {
            ImportObject.FailedNames.Add(Path.GetFileNameWithoutExtension(config));
            _logger.LogError("Failed to import configuration file '{ConfigFile}', exception: {ErrorMessage}", config, ex.Message);
        }
    }

    private async ValueTask ImportAllConfigsAsync()
    {
        // Files are imported one after another, each awaited before the next begins.
        foreach (string config in Configs)
            await ImportSingleFileAsync(config, false);
    }

    private async ValueTask InternalImportAsync()
    {
        try
        {
            ImportObject.FilePath = _store.LocalConfigPath;
            // Configs is passed by ref so the helper can fill or replace the field's list.
            ConfigReader.GetConfigFilesFromDirectory(_store.LocalConfigPath, ref Configs);
            // This must finish before ImportAllConfigsAsync, because each import checks new names
            // against these connections.
            ExistingConnections = await _connectionHandler.InitializeConnectionsAsync();

            await ImportAllConfigsAsync();
            await _logger.LogInfo($"Successfully imported '{ImportObject.SuccessCount}' connections");
        }
        finally
        {
            // The list is emptied and its capacity released even when the import throws. The
            // exception still propagates, which skips the settings reload and navigation in
            // ExecuteAsync.
            if (Configs != null)
            {
                Configs.Clear();
                Configs.Capacity = 0;
            }
        }
    }

    protected override async Task ExecuteAsync(object parameter)
    {
        if (_isImport)
            await InternalImportAsync();
        // Settings and connections are reloaded after any import so that new connections are
        // included before the main layout is shown.
        await InitializeSavedSettingsAsync();
        await InitializeConnectionsAsync();
        _mainLayoutNavigator.Navigate();
    }
}
