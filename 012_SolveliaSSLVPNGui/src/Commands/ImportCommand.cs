using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Core.Utilities;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.ImportCommandContextWrappers;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.ImportContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Logging.Loggers;

namespace Solvelia.SSLVPN.Gui.Commands;

/// <summary>
/// Imports the file chosen on the import page under the given name, or every configuration in
/// the chosen folder under unique names; a folder import ends in the success or the error modal.
/// </summary>
internal class ImportCommand : BaseCommandAsync
{
    private readonly IClientLogger _clientLogger;
    private readonly ImportPageState _importPageState;
    private readonly IConnectionStore _connectionStore;
    private readonly IConnectionHandler _connectionHandler;
    private readonly IParameterNavigator<ImportObject> _multiImportSuccessNavigator;
    private readonly IParameterNavigator<ImportObject> _multiImportErrorNavigator;

    public ImportCommand(IClientLogger clientLogger,
                         ImportPageState importPageState,
                         ImportCommandConnectionContextWrapper importCommandConnectionContextWrapper,
                         ImportCommandNavigationContextWrapper importCommandNavigationContextWrapper,
                         Action<Exception> exception)
        : base(exception)
    {
        _clientLogger = clientLogger;
        _importPageState = importPageState;
        _connectionStore = importCommandConnectionContextWrapper.ConnectionStore;
        _connectionHandler = importCommandConnectionContextWrapper.ConnectionHandler;
        _multiImportSuccessNavigator = importCommandNavigationContextWrapper.MultiImportSuccessNavigator;
        _multiImportErrorNavigator = importCommandNavigationContextWrapper.MultiImportErrorNavigator;
    }

    protected override async Task ExecuteAsync(object? parameter)
    {
        if (_importPageState.IsDirectoryImport)
        {
            await ImportDirectoryAsync();
            return;
        }

        var connection = await _connectionHandler.ImportConnectionAsync(_importPageState.ConfigurationImportType,
                                                                        _importPageState.ConfigurationImportPath,
                                                                        _importPageState.ConfigurationName,
                                                                        _importPageState.ConfigurationIsSystem);
        await _connectionStore.AddConnectionAsync(connection);
    }

    private async Task ImportDirectoryAsync()
    {
        var importObject = new ImportObject { FilePath = _importPageState.ConfigurationImportPath };
        var configs = new List<string>();
        ConfigReader.GetConfigFilesFromDirectory(_importPageState.ConfigurationImportPath, ref configs);

        foreach (var config in configs)
        {
            try
            {
                var existingNames = new HashSet<string>(_connectionStore.Connections.Select(connectionObject => connectionObject.Connection!.Name), StringComparer.OrdinalIgnoreCase);
                var connection = await _connectionHandler.ImportConnectionAsync(
                    config.EndsWith(".ovpn", StringComparison.OrdinalIgnoreCase) ? ImportTypeEnum.Ovpn : ImportTypeEnum.Wireguard,
                    config,
                    ConfigReader.GetUniqueConnectionName(Path.GetFileNameWithoutExtension(config), existingNames),
                    _importPageState.ConfigurationIsSystem);

                await _connectionStore.AddConnectionAsync(connection);
                importObject.SuccessNames.Add(connection.Name);
            }
            catch (Exception ex)
            {
                importObject.FailedNames.Add(Path.GetFileNameWithoutExtension(config));
                await _clientLogger.LogError($"Failed import '{config}', exception: '{ex.Message}'");
            }
        }

        if (importObject.FailedCount == 0)
        {
            _multiImportSuccessNavigator.Navigate(importObject);
        }
        else
        {
            _multiImportErrorNavigator.Navigate(importObject);
        }
    }
}
