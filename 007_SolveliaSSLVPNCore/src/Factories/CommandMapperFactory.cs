/*
 * Builds the lookup that turns an incoming CommandTypes value into a newly built command object.
 * It is split into a table of IDataCommand factories and a table of IPipeCommand factories, which
 * Create passes together to CommandMapper. Each table entry is a delegate. When it runs, it
 * resolves the command's collaborators from the captured service provider with GetRequiredService
 * and passes them to the command's constructor. No service is resolved while the tables are built,
 * so a missing registration only throws when that command is first requested. The provider
 * therefore has to stay usable for as long as the mapper may build commands.
 */
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Core.Commands;
using Solvelia.SSLVPN.Core.Commands.Client;
using Solvelia.SSLVPN.Core.Commands.Cloud;
using Solvelia.SSLVPN.Core.Commands.Connections;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Logging.Stores;
using Solvelia.SSLVPN.RegistryProviders;
using System;
using System.Collections.Generic;

namespace Solvelia.SSLVPN.Core.Factories
{
    /// <summary>
    /// Provides a factory for creating a command mapper, which maps command types to instances of command classes.
    /// </summary>
    internal sealed class CommandMapperFactory
    {
        /// <summary>
        /// Creates a new instance of a command mapper, which maps command types to instances of command classes.
        /// </summary>
        /// <param name="sericeProvider">The service provider used to resolve the dependencies of the commands.</param>
        /// <returns>A new instance of <see cref="ICommandMapper"/>.</returns>
        public static ICommandMapper Create(IServiceProvider sericeProvider)
        {
            // Building both tables here only allocates the dictionaries and closures.
            // sericeProvider is not dereferenced until a delegate runs, so a null or misconfigured
            // provider does not make Create itself fail.
            return new CommandMapper(dataCommandMappings: CreateDataCommands(sericeProvider),
                                     pipeCommandMappings: CreatePipeCommands(sericeProvider));
        }

        #region Private methods

        #region Create data commands

        /// <summary>
        /// Entries are factories, not instances, so every call of a delegate builds a new command
        /// with its own dependency lookups. For example, invoking the CMD_SYSCONNECTION_UPDATED
        /// delegate twice builds two separate SystemConnectionUpdatedCommand objects.
        /// </summary>
        private static Dictionary<CommandTypes, Func<IDataCommand>> CreateDataCommands(IServiceProvider serviceProvider)
        {
            // The collection initializer calls Add for each entry, so listing the same
            // CommandTypes key twice in one table throws ArgumentException when the table is
            // built. Keys must be unique within each table.
            return new Dictionary<CommandTypes, Func<IDataCommand>>
            {
                // Store
                { CommandTypes.CMD_SYSCONNECTION_LIST, () => CreateSystemConnectionAddedCommand(serviceProvider) },

                // Client
                { CommandTypes.CMD_SYSCONNECTION_ADD, () => CreateSystemConnectionAddedCommand(serviceProvider) },
                { CommandTypes.CMD_SYSCONNECTION_UPDATED, () => CreateSystemConnectionUpdatedCommand(serviceProvider) },
            };
        }

        #endregion

        #region Create pipe commands

        /// <summary>
        /// Every factory here must return a type that implements IPipeCommand, or the lambda does
        /// not compile. Moving a command between the two tables therefore also changes which
        /// interface its class must implement.
        /// </summary>
        private static Dictionary<CommandTypes, Func<IPipeCommand>> CreatePipeCommands(IServiceProvider serviceProvider)
        {
            // Some keys share a factory method and differ only by a captured argument. All three
            // uninstall keys build UninstallerCommand, and the lambda fixes the
            // UninstallationType, so CMD_UNINSTALL_FAILED yields an UninstallerCommand built with
            // UninstallationType.Failed. The database log keys do not match their command names:
            // CMD_SET_DB_LOG_LIST builds LogExportCommand and CMD_SET_DB_LOG_LIST_BY_AMOUNT builds
            // LogCopyToClipboardCommand.
            return new Dictionary<CommandTypes, Func<IPipeCommand>>
            {
                // Client
                { CommandTypes.CMD_CLIENT_LOG_WRITE, () => CreateClientLogWriteCommand(serviceProvider) },
                { CommandTypes.CMD_CONNECTIONSTATUS, () => CreateConnectionStatusChangedCommand(serviceProvider) },
                { CommandTypes.CMD_CONNECTIONS_LOADED, () => CreateSystemConnectionsLoadedCommand(serviceProvider) },
                { CommandTypes.CMD_SYSCONNECTION_REMOVE, () => CreateSystemConnectionRemovedCommand(serviceProvider) },

                // Cloud
                { CommandTypes.CMD_CONNECTION_GET, () => CreateSendConnectionsCommand(serviceProvider) },
                { CommandTypes.CMD_USER_CONNECTION_CONNECT, () => CreateConnectConnectionCommand(serviceProvider) },
                { CommandTypes.CMD_GRACEFULL_SHUTDOWN, () => CreateShutdownClientCommand() },
                { CommandTypes.CMD_USER_CONNECTION_REMOVE, () => CreateRemoveConnectionCommand(serviceProvider) },

                // Client
                { CommandTypes.CMD_LOG_SET, () => CreateLogSetCommand(serviceProvider) },
                { CommandTypes.CMD_LOG_UPDATE, () => CreateLogUpdateCommand(serviceProvider) },
                { CommandTypes.CMD_SET_DB_LOG_LIST, () => CreateLogExportCommand(serviceProvider) },
                { CommandTypes.CMD_SET_DB_LOG_LIST_BY_AMOUNT, () => CreateLogCopyToClipboardCommand(serviceProvider) },

                { CommandTypes.CMD_APPLY_PROFILE, () => CreateProfileChangedCommand(serviceProvider) },
                { CommandTypes.CMD_CLOUD_UNENROLLMENT, () => CreateUnenrollmentCommand(serviceProvider) },
                { CommandTypes.CMD_CLOUD_STATUS_CHANGED, () => CreateCloudStatusCommand(serviceProvider) },
                { CommandTypes.CMD_ENROLLMENT_APPLY, () => CreateEnrollmentChangedCommand(serviceProvider) },

                { CommandTypes.CMD_INTERNET_CONNECTIVITY, () => CreateConnectivityChangedCommand(serviceProvider) },
                { CommandTypes.CMD_UPDATER_STATUS_CHANGED, () => CreateUpdateStatusChangedCommand(serviceProvider) },
                { CommandTypes.CMD_SET_SYSTEM_SETTINGS, () => CreateSystemSettingChangedCommand(serviceProvider) },

                { CommandTypes.CMD_DIAGNOSIS_RESULT, () => CreateDiagnoseResultCommand(serviceProvider) },

                { CommandTypes.CMD_UNINSTALL_PROGRESS, () => CreateUninstallerCommand(serviceProvider, UninstallationType.Uninstalling) },
                { CommandTypes.CMD_UNINSTALL_COMPLETE, () => CreateUninstallerCommand(serviceProvider, UninstallationType.Completed) },
                { CommandTypes.CMD_UNINSTALL_FAILED, () => CreateUninstallerCommand(serviceProvider, UninstallationType.Failed) },

                // Cloud
                { CommandTypes.CMD_CLIENT_LOG_GET, () => CreateGetLogCommand(serviceProvider) },

                { CommandTypes.CMD_HANDSHAKE_INPROGRESS, () => CreateASCHandshakeCommand(serviceProvider) },
                { CommandTypes.CMD_USER_CONNECTION_RESET_PIN, () => CreateResetConnectionPinCommand(serviceProvider) },

                { CommandTypes.CMD_USER_CONNECTION_GET_OTP, () => CreateGetOTPCommand(serviceProvider) },
                { CommandTypes.CMD_MULTI_DELETE_CONNETION, () => CrateMultiDeleteReceivedCommand(serviceProvider) },
                { CommandTypes.CMD_EXTERNAL_WEB_AUTH, () => CreateOpenDefaultBrowserCommand(serviceProvider) },
                { CommandTypes.CMD_GET_MIGRATED_CONNECTIONS, () => CreateGetMigratedConnectionsCommand(serviceProvider) },
            };
        }

        #endregion

        #region Store

        /// <summary>
        /// The argument labels, such as _connectionStore, are the command constructors' parameter
        /// names. Renaming a constructor parameter breaks these named-argument calls at compile
        /// time.
        /// </summary>
        private static SystemConnectionAddedCommand CreateSystemConnectionAddedCommand(IServiceProvider serviceProvider) => new
        (

            _connectionStore: serviceProvider.GetRequiredService<IConnectionStore>()
        );

        #endregion

        #region Client

        /// <summary>
        /// Built for the CMD_SYSCONNECTION_UPDATED data entry; the connection store is its only
        /// dependency.
        /// </summary>
        private static SystemConnectionUpdatedCommand CreateSystemConnectionUpdatedCommand(IServiceProvider serviceProvider) => new
        (
            _connectionStore: serviceProvider.GetRequiredService<IConnectionStore>()
        );

        #endregion

        #region Cloud

        /// <summary>
        /// Serves CMD_GET_MIGRATED_CONNECTIONS in the pipe table, even though it sits in a
        /// different region; it needs only the connection store.
        /// </summary>
        private static GetMigratedConnectionsCommand CreateGetMigratedConnectionsCommand(IServiceProvider serviceProvider) => new
        (
            _connectionStore: serviceProvider.GetRequiredService<IConnectionStore>()
        );

        /// <summary>
        /// Serves CMD_MULTI_DELETE_CONNETION. Its constructor label is connectionStore without the
        /// underscore used by most other commands, so it has to be spelled exactly this way.
        /// </summary>
        private static MultiDeleteReceiveCommand CrateMultiDeleteReceivedCommand(IServiceProvider serviceProvider) => new
        (
            connectionStore: serviceProvider.GetRequiredService<IConnectionStore>()
        );

        #endregion

        #region Client

        /// <summary>
        /// Built for CMD_CLIENT_LOG_WRITE; the client logger is resolved again on each call, with
        /// whatever lifetime its registration declares.
        /// </summary>
        private static ClientLogWriteCommand CreateClientLogWriteCommand(IServiceProvider serviceProvider) => new
        (
            _clientLogger: serviceProvider.GetRequiredService<IClientLogger>()
        );

        private static SystemConnectionRemovedCommand CreateSystemConnectionRemovedCommand(IServiceProvider serviceProvider) => new
        (
            _connectionStore: serviceProvider.GetRequiredService<IConnectionStore>()
        );

        /// <summary>
        /// Built for CMD_CONNECTIONS_LOADED, with the same single connection-store dependency as
        /// the removal command above.
        /// </summary>
        private static SystemConnectionsLoadedCommand CreateSystemConnectionsLoadedCommand(IServiceProvider serviceProvider) => new
        (
            _connectionStore: serviceProvider.GetRequiredService<IConnectionStore>()
        );

        /// <summary>
        /// Resolves four services on every call, in argument order, and if any one is unregistered
        /// the command is never built. Adding a constructor dependency therefore needs both a new
        /// argument here and a matching registration.
        /// </summary>
        private static ConnectionStatusChangedCommand CreateConnectionStatusChangedCommand(IServiceProvider serviceProvider) => new
        (
            _clientLogger: serviceProvider.GetRequiredService<IClientLogger>(),
            _connectionStore: serviceProvider.GetRequiredService<IConnectionStore>(),
            _appSettingsHandler: serviceProvider.GetRequiredService<IAppSettingsHandler>(),
            _connectionHandler: serviceProvider.GetRequiredService<IConnectionHandler>()
        );

        #endregion

        #region Cloud

        /// <summary>
        /// The IAsyncPipeHandler is passed under the parameter name _asyncPipeClient; resolution
        /// goes by the interface type, not by that name.
        /// </summary>
        private static SendConnectionsCommand CreateSendConnectionsCommand(IServiceProvider serviceProvider) => new
        (
            _connectionStore: serviceProvider.GetRequiredService<IConnectionStore>(),
            _asyncPipeClient: serviceProvider.GetRequiredService<IAsyncPipeHandler>()
        );

        /// <summary>
        /// Serves CMD_USER_CONNECTION_CONNECT by pairing the connection store with the connection
        /// handler.
        /// </summary>
        private static ConnectConnectionCommand CreateConnectConnectionCommand(IServiceProvider serviceProvider) => new
        (
            _connectionStore: serviceProvider.GetRequiredService<IConnectionStore>(),
            _connectionHandler: serviceProvider.GetRequiredService<IConnectionHandler>()
        );

        /// <summary>
        /// Takes no provider because ShutdownClientCommand's constructor takes no arguments, so the
        /// CMD_GRACEFULL_SHUTDOWN entry resolves nothing and cannot fail on a missing registration.
        /// </summary>
        private static ShutdownClientCommand CreateShutdownClientCommand() => new
        ();

        /// <summary>
        /// Serves CMD_USER_CONNECTION_REMOVE and combines the connection store with the client
        /// registry provider.
        /// </summary>
        private static RemoveConnectionCommand CreateRemoveConnectionCommand(IServiceProvider serviceProvider) => new
        (
            _connectionStore: serviceProvider.GetRequiredService<IConnectionStore>(),
            _clientRegistryProvider: serviceProvider.GetRequiredService<IClientRegistryProvider>()
        );

        #endregion

        #region Client

        private static LogSetCommand CreateLogSetCommand(IServiceProvider serviceProvider) => new
        (
            _logsStore: serviceProvider.GetRequiredService<ILogsStore>()
        );

        private static LogUpdateCommand CreateLogUpdateCommand(IServiceProvider serviceProvider) => new
        (
            _logsStore: serviceProvider.GetRequiredService<ILogsStore>()
        );

        /// <summary>
        /// Both database log factories resolve IDatabaseHandler and no store, unlike LogSetCommand
        /// and LogUpdateCommand, which use ILogsStore.
        /// </summary>
        private static LogExportCommand CreateLogExportCommand(IServiceProvider serviceProvider) => new
        (
            _databaseHandler: serviceProvider.GetRequiredService<IDatabaseHandler>()
        );
        
        private static LogCopyToClipboardCommand CreateLogCopyToClipboardCommand(IServiceProvider serviceProvider) => new
        (
            _databaseHandler: serviceProvider.GetRequiredService<IDatabaseHandler>()
        );

        /// <summary>
        /// Serves CMD_APPLY_PROFILE and needs three services; a missing registration for any of
        /// them throws before the command is built.
        /// </summary>
        private static ProfileChangedCommand CreateProfileChangedCommand(IServiceProvider serviceProvider) => new
        (
            _appSettingsHandler: serviceProvider.GetRequiredService<IAppSettingsHandler>(),
            _clientRegistryProvider: serviceProvider.GetRequiredService<IClientRegistryProvider>(),
            _appFunctionsHandler: serviceProvider.GetRequiredService<IAppFunctionsHandler>()
        );

        /// <summary>
        /// This factory and the next three each depend only on IAppFunctionsHandler, serving the
        /// unenrollment, cloud status, enrollment and connectivity keys.
        /// </summary>
        private static UnenrollmentCommand CreateUnenrollmentCommand(IServiceProvider serviceProvider) => new
        (
            _appFunctionsHandler: serviceProvider.GetRequiredService<IAppFunctionsHandler>()
        );

        private static CloudStatusCommand CreateCloudStatusCommand(IServiceProvider serviceProvider) => new
        (
            _appFunctionsHandler: serviceProvider.GetRequiredService<IAppFunctionsHandler>()
        );

        private static EnrollmentChangedCommand CreateEnrollmentChangedCommand(IServiceProvider serviceProvider) => new
        (
            _appFunctionsHandler: serviceProvider.GetRequiredService<IAppFunctionsHandler>()
        );

        private static ConnectivityChangedCommand CreateConnectivityChangedCommand(IServiceProvider serviceProvider) => new
        (
            _appFunctionsHandler: serviceProvider.GetRequiredService<IAppFunctionsHandler>()
        );

        /// <summary>
        /// Serves CMD_UPDATER_STATUS_CHANGED; its label appFunctionsHandler has no leading
        /// underscore, unlike the four factories above.
        /// </summary>
        private static UpdaterStatusChangedCommand CreateUpdateStatusChangedCommand(IServiceProvider serviceProvider) => new
        (
            appFunctionsHandler: serviceProvider.GetRequiredService<IAppFunctionsHandler>()
        );

        /// <summary>
        /// Serves CMD_SET_SYSTEM_SETTINGS through the app settings handler alone.
        /// </summary>
        private static SystemSettingChangedCommand CreateSystemSettingChangedCommand(IServiceProvider serviceProvider) => new
        (
            appSettingsHandler: serviceProvider.GetRequiredService<IAppSettingsHandler>()
        );

        private static DiagnoseResultCommand CreateDiagnoseResultCommand(IServiceProvider serviceProvider) => new
        (
            _diagnosisHandler: serviceProvider.GetRequiredService<IDiagnosisHandler>()
        );

        /// <summary>
        /// The only factory with a second parameter. uninstallationType comes from the pipe-table
        /// lambda, not from the provider, so the three uninstall keys share one dependency lookup
        /// and differ only in this value.
        /// </summary>
        private static UninstallerCommand CreateUninstallerCommand(IServiceProvider serviceProvider, UninstallationType uninstallationType) => new
        (
            localVersionChecker: serviceProvider.GetRequiredService<ILocalVersionChecker>(),
            uninstallationType: uninstallationType
        );

        #endregion

        #region Client

        /// <summary>
        /// Serves CMD_CLIENT_LOG_GET. The IClientLogger is passed under the label _logger and the
        /// pipe handler under _asyncPipeClient.
        /// </summary>
        private static GetLogCommand CreateGetLogCommand(IServiceProvider serviceProvider) => new
        (
            _logger: serviceProvider.GetRequiredService<IClientLogger>(),
            _asyncPipeClient: serviceProvider.GetRequiredService<IAsyncPipeHandler>()
        );

        /// <summary>
        /// Serves CMD_HANDSHAKE_INPROGRESS; note the un-prefixed connectionStore label.
        /// </summary>
        private static ASCHandshakeCommand CreateASCHandshakeCommand(IServiceProvider serviceProvider) => new
        (
            connectionStore: serviceProvider.GetRequiredService<IConnectionStore>()
        );

        /// <summary>
        /// Serves CMD_USER_CONNECTION_RESET_PIN with the same two dependencies as
        /// RemoveConnectionCommand.
        /// </summary>
        private static ResetConnectionPinCommand CreateResetConnectionPinCommand(IServiceProvider serviceProvider) => new
        (
            _connectionStore: serviceProvider.GetRequiredService<IConnectionStore>(),
            _clientRegistryProvider: serviceProvider.GetRequiredService<IClientRegistryProvider>()
        );

        private static GetOTPCommand CreateGetOTPCommand(IServiceProvider serviceProvider) => new
        (
            _connectionStore: serviceProvider.GetRequiredService<IConnectionStore>()
        );

        /// <summary>
        /// Serves CMD_EXTERNAL_WEB_AUTH. It resolves the client logger and the connection handler,
        /// each under a label without an underscore.
        /// </summary>
        private static OpenDefaultBrowserCommand CreateOpenDefaultBrowserCommand(IServiceProvider serviceProvider) => new
        (
            clientLogger: serviceProvider.GetRequiredService<IClientLogger>(),
            connectionHandler: serviceProvider.GetRequiredService<IConnectionHandler>()
        );

        #endregion

        #endregion
    }
}
