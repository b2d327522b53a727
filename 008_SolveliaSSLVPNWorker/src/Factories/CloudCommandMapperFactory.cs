/*
 * Registers a transient ICloudCommandMapper whose table routes each cloud job, keyed by its job
 * type, module and command, to a delegate that builds the matching command. Commands are not built
 * when the mapper is. Each delegate resolves its dependencies from the provider that resolved the
 * mapper only when it is invoked, and every invocation yields a new command object. Some commands
 * also receive a freshly built ConnectionGetCommand or a manager from another factory, so their
 * dependency graphs nest. A missing registration surfaces as an exception at invocation time
 * rather than at startup.
 */
using System.Runtime.Versioning;
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Cloud.Enumerations;
using Solvelia.SSLVPN.Worker.BackgroundServices;
using Solvelia.SSLVPN.Worker.CloudCommands;
using Solvelia.SSLVPN.Worker.CloudCommands.Client;
using Solvelia.SSLVPN.Worker.CloudCommands.Information;
using Solvelia.SSLVPN.Worker.CloudCommands.Connections;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Local;
using Solvelia.SSLVPN.Worker.Managers;
using Solvelia.SSLVPN.Worker.Stores;

namespace Solvelia.SSLVPN.Worker.Factories;

/// <summary>
/// Marks the class Windows-only for the platform compatibility analyzer, so calls from code not
/// guarded or marked for Windows raise warnings.
/// </summary>
[SupportedOSPlatform("windows")]
internal static class CloudCommandMapperFactory
{
    /// <summary>
    /// Call this during service registration, before the provider is built. The stores, handlers,
    /// logger and providers resolved below must be registered too, or GetRequiredService throws
    /// InvalidOperationException when a command delegate runs.
    /// </summary>
    public static void CreateCloudCommandMapper(IServiceCollection services)
    {
        // The transient lifetime means each resolution builds a new mapper and a new dictionary.
        // The lambda captures the provider doing the resolving, so if that provider is a scope,
        // scoped dependencies come from it.
        services.AddTransient<ICloudCommandMapper>((sericeProvider) => 
            new CloudCommandMapper( CreateCloudCommands(sericeProvider)));
    }

    /// <summary>
    /// Keys are value tuples compared member by member, so (action, connections, stop) finds only
    /// the stop entry. A duplicate key in the initializer makes Add throw ArgumentException when
    /// the table is built.
    /// </summary>
    private static Dictionary<(JobType jobType, JobModuleType jobModuleType, JobCommandType jobCommandType), Func<ICloudCommand>>
        CreateCloudCommands(IServiceProvider serviceProvider)
    {
        // Storing Func delegates rather than instances defers all dependency resolution until a
        // command is requested. The two model-type entries pair with set, while every other entry
        // is an action.
        return new()
        {
            { (JobType.action, JobModuleType.system, JobCommandType.info), () => CreateSystemInfoCommand(serviceProvider) },
            { (JobType.action, JobModuleType.connections, JobCommandType.get), () => CreateConnectionGetCommand(serviceProvider) },
            { (JobType.action, JobModuleType.connections, JobCommandType.diagnose), () => CreateDiagnoseCommand(serviceProvider) },
            { (JobType.action, JobModuleType.connections, JobCommandType.stop), () => CreateConnectionStopCommand(serviceProvider) },
            { (JobType.action, JobModuleType.connections, JobCommandType.start), () => CreateConnectionConnectCommand(serviceProvider) },
            { (JobType.action, JobModuleType.connections, JobCommandType.remove), () => CreateConnectionRemoveCommand(serviceProvider) },
            { (JobType.action, JobModuleType.client, JobCommandType.action), () => CreateClientActionCommand(serviceProvider) },
            { (JobType.action, JobModuleType.client, JobCommandType.logs), () => CreateLogsCommand(serviceProvider) },
            { (JobType.action, JobModuleType.client, JobCommandType.unenroll), () => CreateClientUnenrollCommand(serviceProvider) },
            { (JobType.model, JobModuleType.applyprofile, JobCommandType.set), () => CreateApplyProfileCommand(serviceProvider) },
            { (JobType.model, JobModuleType.applyvpn, JobCommandType.set), () => CreateApplyVpnCommand(serviceProvider) },
            { (JobType.action, JobModuleType.connections, JobCommandType.resetpin), () => CreateConnectionResetPinCommand(serviceProvider)}
        };
    }

    private static DiagnoseCommand CreateDiagnoseCommand(IServiceProvider serviceProvider)
    {
        return new DiagnoseCommand(
            serviceProvider.GetRequiredService<ConnectionStore>(),
            serviceProvider.GetRequiredService<CloudStore>(),
            serviceProvider.GetRequiredService<IDiagnosisHandler>(),
            serviceProvider.GetRequiredService<Solvelia.SSLVPN.Logging.Loggers.IServiceLogger>());
    }

    /// <summary>
    /// The stop, start, remove and reset-pin factories also call this, so a change to its
    /// constructor arguments reaches all four of those commands.
    /// </summary>
    private static ConnectionGetCommand CreateConnectionGetCommand(IServiceProvider serviceProvider) => new(
        serviceProvider.GetRequiredService<Solvelia.SSLVPN.Logging.Loggers.IServiceLogger>(),
        serviceProvider.GetRequiredService<ConnectionStore>(),
        serviceProvider.GetRequiredService<ServiceStore>(),
        serviceProvider.GetRequiredService<CloudStore>(),
        serviceProvider.GetRequiredService<AsyncPipeHandler>());

    private static SystemInfoCommand CreateSystemInfoCommand(IServiceProvider serviceProvider) => new(
        serviceProvider.GetRequiredService<Solvelia.SSLVPN.Logging.Loggers.IServiceLogger>(),
        serviceProvider.GetRequiredService<ServiceStore>(),
        serviceProvider.GetRequiredService<CloudStore>(),
        serviceProvider.GetRequiredService<ConnectionStore>(),
        serviceProvider.GetRequiredService<SystemInformationProvider>());

    /// <summary>
    /// Each call builds its own ConnectionGetCommand instead of sharing one, so the stop command
    /// and a directly requested get command are separate objects.
    /// </summary>
    private static ConnectionStopCommand CreateConnectionStopCommand(IServiceProvider serviceProvider) => new(
        serviceProvider.GetRequiredService<Solvelia.SSLVPN.Logging.Loggers.IServiceLogger>(),
        serviceProvider.GetRequiredService<CloudStore>(),
        serviceProvider.GetRequiredService<ConnectionStore>(),
        serviceProvider.GetRequiredService<ConnectorService>(),
        CreateConnectionGetCommand(serviceProvider));

    /// <summary>
    /// Builds ConnectionStartCommand, which the table maps to the start command type.
    /// </summary>
    private static ConnectionStartCommand CreateConnectionConnectCommand(IServiceProvider serviceProvider) => new(
        serviceProvider.GetRequiredService<Solvelia.SSLVPN.Logging.Loggers.IServiceLogger>(),
        serviceProvider.GetRequiredService<ConnectionStore>(),
        serviceProvider.GetRequiredService<CloudStore>(),
        serviceProvider.GetRequiredService<AsyncPipeHandler>(),
        serviceProvider.GetRequiredService<ConnectorService>(),
        CreateConnectionGetCommand(serviceProvider));

    /// <summary>
    /// The client actions manager comes from its own factory, built from the same provider on each
    /// call.
    /// </summary>
    private static ClientActionCommand CreateClientActionCommand(IServiceProvider serviceProvider) => new(
        serviceProvider.GetRequiredService<Solvelia.SSLVPN.Logging.Loggers.IServiceLogger>(),
        serviceProvider.GetRequiredService<CloudStore>(),
        serviceProvider.GetRequiredService<ConnectionStore>(),
        ClientActionsManagerFactory.Create(serviceProvider));

    private static ConnectionRemoveCommand CreateConnectionRemoveCommand(IServiceProvider serviceProvider) => new(
        serviceProvider.GetRequiredService<Solvelia.SSLVPN.Logging.Loggers.IServiceLogger>(), 
        serviceProvider.GetRequiredService<CloudStore>(),
        serviceProvider.GetRequiredService<ConnectionStore>(),
        serviceProvider.GetRequiredService<AsyncPipeHandler>(),
        serviceProvider.GetRequiredService<ConnectionHandler>(),
        CreateConnectionGetCommand(serviceProvider));

    private static LogsCommand CreateLogsCommand(IServiceProvider serviceProvider) =>
        new LogsCommand(serviceProvider.GetRequiredService<Solvelia.SSLVPN.Logging.Loggers.IServiceLogger>(),
            serviceProvider.GetRequiredService<AsyncPipeHandler>(),
            serviceProvider.GetRequiredService<TemporaryStore>(),
            serviceProvider.GetRequiredService<ServiceStore>(),
            serviceProvider.GetRequiredService<CloudStore>(),
            serviceProvider.GetRequiredService<ConnectionStore>());

    private static ApplyProfileCommand CreateApplyProfileCommand(IServiceProvider serviceProvider) => new(
        serviceProvider.GetRequiredService<Solvelia.SSLVPN.Logging.Loggers.IServiceLogger>(),
        serviceProvider.GetRequiredService<RegistryProviders.IServiceRegistryProvider>(),
        serviceProvider.GetRequiredService<ServiceStore>(),
        serviceProvider.GetRequiredService<CloudStore>(),
        serviceProvider.GetRequiredService<ConnectionStore>(),
        serviceProvider.GetRequiredService<AsyncPipeHandler>());

    /// <summary>
    /// Two managers come from their own factories, so this command's dependencies include whatever
    /// those factories resolve from the provider.
    /// </summary>
    private static ApplyVpnCommand CreateApplyVpnCommand(IServiceProvider serviceProvider) => new(
        serviceProvider.GetRequiredService<Solvelia.SSLVPN.Logging.Loggers.IServiceLogger>(),
        serviceProvider.GetRequiredService<ServiceStore>(),
        serviceProvider.GetRequiredService<CloudStore>(),
        serviceProvider.GetRequiredService<ConnectionStore>(),
        serviceProvider.GetRequiredService<ConnectorService>(),
        ApplyVpnManagerFactory.Create(serviceProvider),
        DeviceKeyManagerFactory.Create(serviceProvider),
        serviceProvider.GetRequiredService<ConnectionHandler>());

    /// <summary>
    /// Unlike the other commands, this one receives no logger or stores, only the manager from the
    /// unenrollment factory.
    /// </summary>
    private static ClientUnenrollCommand CreateClientUnenrollCommand(IServiceProvider serviceProvider) => new(UnenrollmentManagerFactory.Create(serviceProvider));

    /// <summary>
    /// Like remove, it combines the pipe handler, the connection handler and a nested
    /// ConnectionGetCommand, and it also takes the registry provider.
    /// </summary>
    private static ConnectionResetPinCommand CreateConnectionResetPinCommand(IServiceProvider serviceProvider) => new(
        serviceProvider.GetRequiredService<Solvelia.SSLVPN.Logging.Loggers.IServiceLogger>(),
        serviceProvider.GetRequiredService<RegistryProviders.IServiceRegistryProvider>(),
        serviceProvider.GetRequiredService<AsyncPipeHandler>(),
        serviceProvider.GetRequiredService<ServiceStore>(),
        serviceProvider.GetRequiredService<CloudStore>(),
        serviceProvider.GetRequiredService<ConnectionStore>(),
        serviceProvider.GetRequiredService<ConnectionHandler>(),
        CreateConnectionGetCommand(serviceProvider));
}
