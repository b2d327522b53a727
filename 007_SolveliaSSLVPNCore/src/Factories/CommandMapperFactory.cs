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
            // Both tables are built here, but each entry only holds a factory, so no command and
            // no service is created until a lookup for that command type invokes it.
            return new CommandMapper(dataCommands: CreateDataCommands(sericeProvider),
                                     pipeCommands: CreatePipeCommands(sericeProvider));
        }

        #region Private methods

        #region Create data commands

        private static Dictionary<CommandTypes, Func<IDataCommand>> CreateDataCommands(IServiceProvider serviceProvider)
        {
            // Each lambda captures the service provider and resolves its dependencies again every
            // time it runs. Whether two runs share an instance depends on how the services were
            // registered, not on this table.
            return new Dictionary<CommandTypes, Func<IDataCommand>>
            {
                // Store
                { CommandTypes.ConnectionAdded, () => CreateSystemConnectionAddedCommand(serviceProvider) },

                // Client
                { CommandTypes.SystemConnectionAdded, () => CreateSystemConnectionAddedCommand(serviceProvider) },
                { CommandTypes.SystemConnectionUpdated, () => CreateSystemConnectionUpdatedCommand(serviceProvider) },
            };
        }

        #endregion

        #region Create pipe commands

        /// <summary>
        /// Pipe commands live in their own table, separate from the data commands. A command type
        /// that appears in neither table has no handler here.
        /// </summary>
        private static Dictionary<CommandTypes, Func<IPipeCommand>> CreatePipeCommands(IServiceProvider serviceProvider)
        {
            // The collection initializer calls Add for every entry, so listing a command type
            // twice throws ArgumentException when this table is built. That would make Create fail
            // before any mapper exists. Keep each command type in only one line.
            return new Dictionary<CommandTypes, Func<IPipeCommand>>
            {
                // Client
                { CommandTypes.ClientLogWrite, () => CreateClientLogWriteCommand(serviceProvider) },
                { CommandTypes.ConnectionStatusChanged, () => CreateConnectionStatusChangedCommand(serviceProvider) },
                { CommandTypes.SystemConnectionsLoaded, () => CreateSystemConnectionsLoadedCommand(serviceProvider) },
                { CommandTypes.SystemConnectionRemoved, () => CreateSystemConnectionRemovedCommand(serviceProvider) },

                // Cloud
                { CommandTypes.SendConnections, () => CreateSendConnectionsCommand(serviceProvider) },
                { CommandTypes.ConnectConnection, () => CreateConnectConnectionCommand(serviceProvider) },
                { CommandTypes.ShutdownClient, () => CreateShutdownClientCommand() },
                { CommandTypes.RemoveConnection, () => CreateRemoveConnectionCommand(serviceProvider) },

                // Client
                { CommandTypes.LogSet, () => CreateLogSetCommand(serviceProvider) },
                { CommandTypes.LogUpdate, () => CreateLogUpdateCommand(serviceProvider) },
                { CommandTypes.LogExport, () => CreateLogExportCommand(serviceProvider) },
                { CommandTypes.LogCopyToClipboard, () => CreateLogCopyToClipboardCommand(serviceProvider) },

                { CommandTypes.ProfileChanged, () => CreateProfileChangedCommand(serviceProvider) },
                { CommandTypes.Unenrollment, () => CreateUnenrollmentCommand(serviceProvider) },
                { CommandTypes.CloudStatus, () => CreateCloudStatusCommand(serviceProvider) },
                { CommandTypes.EnrollmentChanged, () => CreateEnrollmentChangedCommand(serviceProvider) },

                { CommandTypes.ConnectivityChanged, () => CreateConnectivityChangedCommand(serviceProvider) },
                { CommandTypes.UpdaterStatusChanged, () => CreateUpdateStatusChangedCommand(serviceProvider) },
                { CommandTypes.SystemSettingChanged, () => CreateSystemSettingChangedCommand(serviceProvider) },

                { CommandTypes.DiagnoseResult, () => CreateDiagnoseResultCommand(serviceProvider) },

                { CommandTypes.StartUninstaller, () => CreateUninstallerCommand(serviceProvider, UninstallationType.Uninstall) },
                { CommandTypes.StartReinstaller, () => CreateUninstallerCommand(serviceProvider, UninstallationType.Reinstall) },
                { CommandTypes.StartRepair, () => CreateUninstallerCommand(serviceProvider, UninstallationType.Repair) },

                // Cloud
                { CommandTypes.GetLog, () => CreateGetLogCommand(serviceProvider) },

                { CommandTypes.ASCHandshake, () => CreateASCHandshakeCommand(serviceProvider) },
                { CommandTypes.ResetConnectionPin, () => CreateResetConnectionPinCommand(serviceProvider) },

                { CommandTypes.GetOTP, () => CreateGetOTPCommand(serviceProvider) },
                { CommandTypes.MultiDeleteReceive, () => CrateMultiDeleteReceivedCommand(serviceProvider) },
                { CommandTypes.OpenDefaultBrowser, () => CreateOpenDefaultBrowserCommand(serviceProvider) },
                { CommandTypes.GetMigratedConnections, () => CreateGetMigratedConnectionsCommand(serviceProvider) },
            };
        }

        #endregion

        #region Store

        /// <summary>
        /// GetRequiredService throws InvalidOperationException when IConnectionStore is not
        /// registered. Because resolution is deferred, that error shows up when the first message
        /// of a mapped type is handled, not at startup. The same applies to every factory below.
        /// </summary>
        private static SystemConnectionAddedCommand CreateSystemConnectionAddedCommand(IServiceProvider serviceProvider) => new
        (

            connectionStore: serviceProvider.GetRequiredService<IConnectionStore>()
        );

        #endregion

        #region Client

        private static SystemConnectionUpdatedCommand CreateSystemConnectionUpdatedCommand(IServiceProvider serviceProvider) => new
        (
            connectionStore: serviceProvider.GetRequiredService<IConnectionStore>()
        );

        #endregion

        #region Cloud

        private static GetMigratedConnectionsCommand CreateGetMigratedConnectionsCommand(IServiceProvider serviceProvider) => new
        (
            connectionStore: serviceProvider.GetRequiredService<IConnectionStore>()
        );

        private static MultiDeleteReceiveCommand CrateMultiDeleteReceivedCommand(IServiceProvider serviceProvider) => new
        (
            connectionStore: serviceProvider.GetRequiredService<IConnectionStore>()
        );

        #endregion

        #region Client

        private static ClientLogWriteCommand CreateClientLogWriteCommand(IServiceProvider serviceProvider) => new
        (
            clientLogger: serviceProvider.GetRequiredService<IClientLogger>()
        );

        private static SystemConnectionRemovedCommand CreateSystemConnectionRemovedCommand(IServiceProvider serviceProvider) => new
        (
            connectionStore: serviceProvider.GetRequiredService<IConnectionStore>()
        );

        private static SystemConnectionsLoadedCommand CreateSystemConnectionsLoadedCommand(IServiceProvider serviceProvider) => new
        (
            connectionStore: serviceProvider.GetRequiredService<IConnectionStore>()
        );

        /// <summary>
        /// This command needs four services, and all of them are resolved before it is constructed.
        /// If any one is unregistered, no instance is created at all.
        /// </summary>
        private static ConnectionStatusChangedCommand CreateConnectionStatusChangedCommand(IServiceProvider serviceProvider) => new
        (
            clientLogger: serviceProvider.GetRequiredService<IClientLogger>(),
            connectionStore: serviceProvider.GetRequiredService<IConnectionStore>(),
            appSettingsHandler: serviceProvider.GetRequiredService<IAppSettingsHandler>(),
            connectionHandler: serviceProvider.GetRequiredService<IConnectionHandler>()
        );

        #endregion

        #region Cloud

        /// <summary>
        /// The pipe handler is resolved with the store, so this command can both read the
        /// connections and send them back over the pipe.
        /// </summary>
        private static SendConnectionsCommand CreateSendConnectionsCommand(IServiceProvider serviceProvider) => new
        (
            connectionStore: serviceProvider.GetRequiredService<IConnectionStore>(),
            pipeHandler: serviceProvider.GetRequiredService<IAsyncPipeHandler>()
        );

        private static ConnectConnectionCommand CreateConnectConnectionCommand(IServiceProvider serviceProvider) => new
        (
            connectionStore: serviceProvider.GetRequiredService<IConnectionStore>(),
            connectionHandler: serviceProvider.GetRequiredService<IConnectionHandler>()
        );

        /// <summary>
        /// The shutdown command needs no services. It is built without touching the provider, so a
        /// missing registration can never block it.
        /// </summary>
        private static ShutdownClientCommand CreateShutdownClientCommand() => new
        ();

        /// <summary>
        /// Removing a connection needs both the store and the registry provider, so a missing
        /// registration for either one stops the removal before it starts.
        /// </summary>
        private static RemoveConnectionCommand CreateRemoveConnectionCommand(IServiceProvider serviceProvider) => new
        (
            connectionStore: serviceProvider.GetRequiredService<IConnectionStore>(),
            clientRegistryProvider: serviceProvider.GetRequiredService<IClientRegistryProvider>()
        );

        #endregion

        #region Client

        private static LogSetCommand CreateLogSetCommand(IServiceProvider serviceProvider) => new
        (
            logsStore: serviceProvider.GetRequiredService<ILogsStore>()
        );

        private static LogUpdateCommand CreateLogUpdateCommand(IServiceProvider serviceProvider) => new
        (
            logsStore: serviceProvider.GetRequiredService<ILogsStore>()
        );

        /// <summary>
        /// Log export and copy to clipboard both use the database handler rather than the logs
        /// store used by the log set and log update commands.
        /// </summary>
        private static LogExportCommand CreateLogExportCommand(IServiceProvider serviceProvider) => new
        (
            databaseHandler: serviceProvider.GetRequiredService<IDatabaseHandler>()
        );
        
        private static LogCopyToClipboardCommand CreateLogCopyToClipboardCommand(IServiceProvider serviceProvider) => new
        (
            databaseHandler: serviceProvider.GetRequiredService<IDatabaseHandler>()
        );

        /// <summary>
        /// This factory resolves three services, so a profile change fails if any one of them is
        /// unregistered.
        /// </summary>
        private static ProfileChangedCommand CreateProfileChangedCommand(IServiceProvider serviceProvider) => new
        (
            appSettingsHandler: serviceProvider.GetRequiredService<IAppSettingsHandler>(),
            clientRegistryProvider: serviceProvider.GetRequiredService<IClientRegistryProvider>(),
            appFunctionsHandler: serviceProvider.GetRequiredService<IAppFunctionsHandler>()
        );

        private static UnenrollmentCommand CreateUnenrollmentCommand(IServiceProvider serviceProvider) => new
        (
            appFunctionsHandler: serviceProvider.GetRequiredService<IAppFunctionsHandler>()
        );

        private static CloudStatusCommand CreateCloudStatusCommand(IServiceProvider serviceProvider) => new
        (
            appFunctionsHandler: serviceProvider.GetRequiredService<IAppFunctionsHandler>()
        );

        private static EnrollmentChangedCommand CreateEnrollmentChangedCommand(IServiceProvider serviceProvider) => new
        (
            appFunctionsHandler: serviceProvider.GetRequiredService<IAppFunctionsHandler>()
        );

        private static ConnectivityChangedCommand CreateConnectivityChangedCommand(IServiceProvider serviceProvider) => new
        (
            appFunctionsHandler: serviceProvider.GetRequiredService<IAppFunctionsHandler>()
        );

        private static UpdaterStatusChangedCommand CreateUpdateStatusChangedCommand(IServiceProvider serviceProvider) => new
        (
            appFunctionsHandler: serviceProvider.GetRequiredService<IAppFunctionsHandler>()
        );

        private static SystemSettingChangedCommand CreateSystemSettingChangedCommand(IServiceProvider serviceProvider) => new
        (
            appSettingsHandler: serviceProvider.GetRequiredService<IAppSettingsHandler>()
        );

        private static DiagnoseResultCommand CreateDiagnoseResultCommand(IServiceProvider serviceProvider) => new
        (
            diagnosisHandler: serviceProvider.GetRequiredService<IDiagnosisHandler>()
        );

        /// <summary>
        /// One command class serves uninstall, reinstall and repair. Only the UninstallationType
        /// passed in from the pipe table tells them apart, so adding a new mode means a new table
        /// entry with its own value here.
        /// </summary>
        private static UninstallerCommand CreateUninstallerCommand(IServiceProvider serviceProvider, UninstallationType uninstallationType) => new
        (
            localVersionChecker: serviceProvider.GetRequiredService<ILocalVersionChecker>(),
            uninstallationType: uninstallationType
        );

        #endregion

        #region Client

        /// <summary>
        /// The client logger and the pipe handler are resolved together, so this command can read
        /// the log and send it back over the pipe.
        /// </summary>
        private static GetLogCommand CreateGetLogCommand(IServiceProvider serviceProvider) => new
        (
            clientLogger: serviceProvider.GetRequiredService<IClientLogger>(),
            pipeHandler: serviceProvider.GetRequiredService<IAsyncPipeHandler>()
        );

        private static ASCHandshakeCommand CreateASCHandshakeCommand(IServiceProvider serviceProvider) => new
        (
            connectionStore: serviceProvider.GetRequiredService<IConnectionStore>()
        );

        /// <summary>
        /// Resetting a PIN needs the same store and registry provider pair as removing a
        /// connection.
        /// </summary>
        private static ResetConnectionPinCommand CreateResetConnectionPinCommand(IServiceProvider serviceProvider) => new
        (
            connectionStore: serviceProvider.GetRequiredService<IConnectionStore>(),
            clientRegistryProvider: serviceProvider.GetRequiredService<IClientRegistryProvider>()
        );

        private static GetOTPCommand CreateGetOTPCommand(IServiceProvider serviceProvider) => new
        (
            connectionStore: serviceProvider.GetRequiredService<IConnectionStore>()
        );

        private static OpenDefaultBrowserCommand CreateOpenDefaultBrowserCommand(IServiceProvider serviceProvider) => new
        (
            clientLogger: serviceProvider.GetRequiredService<IClientLogger>(),
            connectionHandler: serviceProvider.GetRequiredService<IConnectionHandler>()
        );

        #endregion

        #endregion
    }
}
