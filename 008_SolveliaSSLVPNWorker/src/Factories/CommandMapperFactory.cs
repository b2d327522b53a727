using System.Runtime.Versioning;
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Managers;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Worker.BackgroundServices;
using Solvelia.SSLVPN.Worker.Commands;
using Solvelia.SSLVPN.Worker.Commands.Elevated;
using Solvelia.SSLVPN.Worker.Commands.Loading;
using Solvelia.SSLVPN.Worker.Commands.NonElevated;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Local;
using Solvelia.SSLVPN.Worker.Stores;

namespace Solvelia.SSLVPN.Worker.Factories;

/// <summary>
/// The service's command map: which command handles each message the client sends over the async
/// pipe (pipe and data commands) and the protection pipe (load commands).
/// </summary>
[SupportedOSPlatform("windows")]
internal static class CommandMapperFactory
{
    /// <summary>
    /// The tables hold factories, so a command and its dependencies are resolved only when its
    /// message arrives.
    /// </summary>
    public static void CreateCommandMapper(IServiceCollection services)
    {
        services.AddSingleton<ICommandMapper>(serviceProvider => new CommandMapper(
            CreatePipeCommands(serviceProvider),
            CreateDataCommands(serviceProvider),
            CreateLoadCommands(serviceProvider)));
    }

    private static T Get<T>(IServiceProvider serviceProvider) where T : notnull => serviceProvider.GetRequiredService<T>();

    private static Dictionary<CommandTypes, Func<IPipeCommand>> CreatePipeCommands(IServiceProvider sp)
    {
        return new()
        {
            // Elevated
            { CommandTypes.CMD_CONNECTION_MIGRATED, () => new ConnectionMigratedCommand(Get<IServiceRegistryProvider>(sp)) },
            { CommandTypes.CMD_DELETE_LOG_BY_CONNECTION, () => new DeleteLogByConnectionCommand(Get<IServiceLogger>(sp), Get<ServiceStore>(sp), Get<AsyncPipeHandler>(sp)) },
            { CommandTypes.CMD_DELETE_LOG_BY_TAG, () => new DeleteLogByTagCommand(Get<IServiceLogger>(sp), Get<ServiceStore>(sp), Get<AsyncPipeHandler>(sp)) },
            { CommandTypes.CMD_DELETE_LOG, () => new DeleteLogCommand(Get<IServiceLogger>(sp), Get<ServiceStore>(sp), Get<AsyncPipeHandler>(sp)) },
            { CommandTypes.CMD_GET_DB_LOG_LIST, () => new GetDbLogListCommand(Get<IServiceLogger>(sp), Get<AsyncPipeHandler>(sp)) },
            { CommandTypes.CMD_MULTI_DELETE_CONNETION, () => new MultiDeleteConnectionCommand(Get<AsyncPipeHandler>(sp), Get<IRemoveConnectionsManager>(sp), Get<ConnectionStore>(sp)) },
            { CommandTypes.CMD_SYSCONNECTION_REMOVE_ALL, () => new RemoveAllSystemConnectionCommand(Get<AsyncPipeHandler>(sp), Get<ConnectionHandler>(sp), Get<ConnectionStore>(sp)) },
            { CommandTypes.CMD_SYSCONNECTION_REMOVE, () => new RemoveSystemConnectionCommand(Get<AsyncPipeHandler>(sp), Get<ConnectionHandler>(sp)) },
            { CommandTypes.CMD_SET_SYSTEM_SETTINGS, () => new SetSystemSettingsCommand(Get<ServiceStore>(sp), Get<AsyncPipeHandler>(sp), Get<IServiceRegistryProvider>(sp)) },

            // Non elevated
            { CommandTypes.CMD_NRPT_ADD, () => new AddNrptRuleCommand(Get<NrptRuleHandler>(sp)) },
            { CommandTypes.CMD_NRPT_REMOVE, () => new RemoveNrptRuleCommand(Get<NrptRuleHandler>(sp)) },
            { CommandTypes.CMD_CONNECTIONS_LOADED, () => new ClientConnectionsLoadedCommand(Get<ConnectionStore>(sp)) },
            { CommandTypes.CMD_CLIENT_RESPONSE, () => new ClientResponseCommand(Get<CloudStore>(sp)) },
            { CommandTypes.CMD_GRACEFULL_SHUTDOWN, () => new CloseAllConnetionsCommand(Get<ConnectorService>(sp)) },
            { CommandTypes.CMD_DISCONNECT_ALL, () => new DisconnectAllCommand(Get<ConnectorService>(sp)) },
            { CommandTypes.CMD_DISCONNECT, () => new DisconnectCommand(Get<ConnectorService>(sp)) },
            { CommandTypes.CMD_GET_DB_LOG_LIST_BY_AMOUNT, () => new GetDbLogListByAmountCommand(Get<IServiceLogger>(sp), Get<AsyncPipeHandler>(sp)) },
            { CommandTypes.CMD_GET_DIAGNOSIS, () => new GetDiagnosisCommand(Get<IDiagnosisHandler>(sp), Get<AsyncPipeHandler>(sp)) },
            { CommandTypes.CMD_DIAGNOSIS_GET_PUBLICIP, () => new GetDiagnosisPublicIPCommand(Get<IDiagnosisHandler>(sp)) },
            { CommandTypes.CMD_DIAGNOSIS_GET_SERVERCONNECTIVITY, () => new GetDiagnosisServerConnectivityCommand(Get<IDiagnosisHandler>(sp)) },
            { CommandTypes.CMD_DIAGNOSIS_GET_VPNCONNECTIVITY, () => new GetDiagnosisVPNConnectivityCommand(Get<IDiagnosisHandler>(sp)) },
            { CommandTypes.CMD_DIAGNOSIS_WRITEREPORT, () => new WriteDiagnosisReportCommand(Get<IDiagnosisHandler>(sp)) },
            { CommandTypes.CMD_CLIENT_LOG_GET, () => new GetLogCommand(Get<TemporaryStore>(sp)) },
            { CommandTypes.CMD_GET_LOG_LIST, () => new GetLogListCommand(Get<IServiceLogger>(sp), Get<AsyncPipeHandler>(sp)) },
            { CommandTypes.CMD_GET_MIGRATED_CONNECTIONS, () => new GetMigratedConnectionsCommand(Get<IServiceRegistryProvider>(sp), Get<AsyncPipeHandler>(sp)) },
            { CommandTypes.CMD_UNINSTALL_OLD_CLIENT, () => new UninstallOldClientCommand(Get<OldClientUninstaller>(sp)) },
            { CommandTypes.CMD_UPDATER_USER_CANCEL, () => new UpdateCanceledCommand(Get<UpdateHandler>(sp)) },
            { CommandTypes.CMD_UPDATER_START_UPDATE, () => new UpdateCommand(Get<UpdateHandler>(sp)) },
        };
    }

    private static Dictionary<CommandTypes, Func<IDataCommand>> CreateDataCommands(IServiceProvider sp)
    {
        return new()
        {
            // Elevated
            { CommandTypes.CMD_SYSCONNECTION_ADD, () => new AddSystemConnectionCommand(Get<AsyncPipeHandler>(sp), Get<ConnectionHandler>(sp)) },
            { CommandTypes.CMD_SYSCONNECTION_UPDATED, () => new UpdateSystemConnectionCommand(Get<AsyncPipeHandler>(sp), Get<ConnectionHandler>(sp)) },
            { CommandTypes.CMD_SYSCONNECTION_DELETE_PIN, () => new DeleteConnectionPinCommand(Get<ConnectionHandler>(sp), Get<AsyncPipeHandler>(sp)) },
            { CommandTypes.CMD_SYSCONNECTION_DELETE_USER_CREDENTIALS, () => new DeleteSystemUserCredentialsCommand(Get<AsyncPipeHandler>(sp), Get<ConnectionHandler>(sp)) },

            // Non elevated
            { CommandTypes.CMD_CONNECT, () => new ConnectCommand(Get<ConnectionStore>(sp), Get<ConnectorService>(sp)) },
            { CommandTypes.CMD_SENT_OTP, () => new SetOTPCommand(Get<ConnectorService>(sp)) },
            { CommandTypes.CMD_FORCE_PIN, () => new CreateForcedASCPinCommand(Get<ConnectionHandler>(sp)) },
            { CommandTypes.CMD_DIAGNOSIS_INIT, () => new InitDiagnosisCommand(Get<IDiagnosisHandler>(sp)) },
        };
    }

    private static Dictionary<CommandTypes, Func<ILoadCommand>> CreateLoadCommands(IServiceProvider sp)
    {
        return new()
        {
            { CommandTypes.CMD_LOAD_PROFILE, () => new LoadProfileCommand(Get<IServiceRegistryProvider>(sp)) },
            { CommandTypes.CMD_UNPROTECT_APP_SETTINGS, () => new ProtectUnprotectCommand<AppSettingsDTO>(false) },
            { CommandTypes.CMD_PROTECT_APP_SETTINGS, () => new ProtectUnprotectCommand<AppSettingsDTO>(true) },
            // The client keeps a connection's Id and Version readable in the registry.
            { CommandTypes.CMD_UNPROTECT_CONNECTION, () => new ProtectUnprotectCommand<ConnectionDTO>(false, nameof(ConnectionDTO.Id), nameof(ConnectionDTO.Version)) },
            { CommandTypes.CMD_PROTECT_CONNECTION, () => new ProtectUnprotectCommand<ConnectionDTO>(true, nameof(ConnectionDTO.Id), nameof(ConnectionDTO.Version)) },
        };
    }
}
