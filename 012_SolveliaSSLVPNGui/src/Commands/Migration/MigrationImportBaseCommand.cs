/*
 * Shared base for the migration import commands. ExistingConnections holds the connections already
 * in the connection store and must be filled by LoadExistingConnections before importing.
 * ImportSingleFileAsync turns one old config file into a Connection under a name that does not
 * clash with those connections. Outcomes are tallied by name in ImportObject, and any import
 * failure is logged and returned as null instead of thrown.
 */
using System.Collections.ObjectModel;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Core.Utilities;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Commands.Migration
{
    internal abstract class MigrationImportBaseCommand : BaseCommandAsync
    {
        private readonly IConnectionStore _connectionStore;
        private readonly IConnectionHandler _connectionHandler;
        private readonly ILogger _logger;
        private readonly MigrationStepsControlState _migrationStepsControlState;
        protected readonly ImportObject ImportObject;
        /// <summary>
        /// Starts as an empty array, so an import made before LoadExistingConnections sees no
        /// existing names.
        /// </summary>
        protected IEnumerable<Connection> ExistingConnections;

        protected MigrationImportBaseCommand(IConnectionStore connectionStore, IConnectionHandler connectionHandler, ILoggerFactory logger, MigrationStepsControlState migrationStepsControlState, Action<Exception> executingException) : base(executingException)
        {
            _connectionStore = connectionStore;
            _connectionHandler = connectionHandler;
            _logger = logger.CreateLogger<MigrationImportBaseCommand>();
            _migrationStepsControlState = migrationStepsControlState;
            ImportObject = new ImportObject();
            ExistingConnections = Array.Empty<Connection>();
        }

        protected ObservableCollection<ExistingVpnConnection> OldConnections => _migrationStepsControlState.OldConnections;

        protected void LoadExistingConnections()
        {
            try
            {
                // Select is deferred, so this stores a query over the store's Connections that is
                // evaluated again each time it is enumerated; the try only guards reading the
                // Connections property itself.
                ExistingConnections = _connectionStore.Connections.Select(connectionObjec => connectionObjec.Connection);
            }
            catch (Exception e)
            {
                // After a failure, ExistingConnections keeps its previous value, which is the
                // empty array if it was never loaded.
                _logger.LogError("Migration, error loading existing connections: {msg}", e.Message);
            }
        }

        protected async Task<Connection?> ImportSingleFileAsync(ImportTypeEnum importType, string configPath, string configName, bool isAdmin)
        {
            try
            {
                string importName = configName;
                // The set holds each existing name once, even when several connections share it.
                HashSet<string> existingConnectionNames = new HashSet<string>();
                foreach (var connectionName in ExistingConnections.Select(connection => connection.Name))
                {
                    existingConnectionNames.Add(connectionName);
                }
                // Uniqueness is checked only against the names present at this moment.
                string uniqueConnectionName = ConfigReader.GetUniqueConnectionName(importName, existingConnectionNames!);

                // A null result from the handler is turned into an exception so it ends in the
                // catch below like any other import failure.
                Connection connection = await _connectionHandler.ImportConnectionAsync(importType, configPath, uniqueConnectionName, isAdmin) ?? throw new InvalidOperationException("Imported connection is null");
                // Success records the connection's own name, which can differ from configName
                // after de-duplication.
                ImportObject.SuccessNames.Add(connection.Name);
                return connection;
            }
            catch (Exception e)
            {
                // Failures record configName without its extension, so office.ovpn becomes office,
                // while a name with no extension is kept as it is.
                ImportObject.FailedNames.Add(Path.GetFileNameWithoutExtension(configName));
                _logger.LogError("Migration, error importing file: {msg}", e.Message);
                return null;
            }
        }
    }
}
