/*
 * Registers the worker's services in the host's dependency-injection container. ConfigureLog and
 * ConfigureMonitoring extend IHostBuilder with logging and network-monitor registrations.
 * CreateWorkerServices adds handlers, stores, registry access and server pipes, and
 * CreateHostedService adds the scoped connector services and two hosted services. Several
 * registrations point to private factory methods that resolve ILoggerFactory or other services
 * only when the container first builds that instance. Singletons such as the stores hold state
 * shared across the worker, while transient pipes and registry providers are built anew for each
 * resolution.
 */
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Cloud.WebSockets;
using Solvelia.SSLVPN.DataTransfere.Communication;
using Solvelia.SSLVPN.DataTransfere.Factories;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Logging.DbContexts;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Logging.Services;
using Solvelia.SSLVPN.Networks;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Worker.BackgroundServices;
using Solvelia.SSLVPN.Worker.CloudCommands;
using Solvelia.SSLVPN.Worker.Commands;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Local;
using Solvelia.SSLVPN.Worker.Managers;
using Solvelia.SSLVPN.Worker.Stores;

namespace Solvelia.SSLVPN.Worker.Factories
{
    [System.Runtime.Versioning.SupportedOSPlatform("Windows")]
    internal static class WorkerFactory
    {
        public static IHostBuilder ConfigureLog(this IHostBuilder hostBuilder)
        {
            return hostBuilder.ConfigureServices((context, services) =>
            {
                // The DbContext factory is transient, so each consumer gets its own, while the
                // write queue and data service below are shared singletons.
                services.AddTransient<ILoggingDbContextFactory, ServiceDbContextFactory>();
                services.AddSingleton<IWriteQueueService, WriteQueueService>();
                services.AddSingleton<IDbDataService>(DbDataServiceFactory.Create);
                services.AddSingleton<IServiceLogger>(ServiceLoggerFactory.Create);
            });
        }

        /// <summary>
        /// Adds only the network monitor, built once as a singleton by NetworkServicesFactory.
        /// </summary>
        public static IHostBuilder ConfigureMonitoring(this IHostBuilder hostBuilder)
        {
            return hostBuilder.ConfigureServices((context, services) =>
            {
                services.AddSingleton<INetworkMonitor>(NetworkServicesFactory.CreateNetworkMonitor);
            });
        }

        public static void CreateWorkerServices(IServiceCollection services)
        {
            services.AddSingleton<UserLocator>();
            services.AddSingleton<OldClientUninstaller>();
            services.AddTransient<SystemInformationProvider>();

            services.AddTransient<IServiceRegistryProvider>(serviceProvider =>
            {
                // Create Registry provider to the service registry path
                return RegistryProviderFactory.CreateServiceRegistryProvider();
            });

            services.AddTransient<UnenrollmentManager>(UnenrollmentManagerFactory.Create);
            services.AddTransient<Solvelia.SSLVPN.Managers.IRemoveConnectionsManager, RemoveConnectionsManager>();
            // IServiceLogger is also registered in ConfigureLog with the same factory; a single
            // GetRequiredService returns whichever registration was added last.
            services.AddSingleton<IServiceLogger>(ServiceLoggerFactory.Create);

            services.AddSingleton<UpdateHandler>();
            services.AddSingleton<AsyncPipeHandler>();
            services.AddSingleton<ClientHandler>();
            services.AddSingleton<ConnectionHandler>();
            services.AddSingleton<CloudHandler>();
            services.AddSingleton<EnrollmentPipeHandler>();
            // Built by CreateProtectionPipeHandler, which needs ICommandMapper in the container,
            // or GetRequiredService throws at first resolution.
            services.AddSingleton<ProtectionPipeHandler>(CreateProtectionPipeHandler);
            services.AddSingleton<IDiagnosisHandler>(serviceProvider => NetworkServicesFactory.CreateDiagnosisHandler());

            // The stores are singletons, so every handler and command reads and writes the same
            // shared state.
            services.AddSingleton<TemporaryStore>();
            services.AddSingleton<CloudStore>();
            services.AddSingleton<ConnectionStore>();
            services.AddSingleton<ServiceStore>();
            services.AddSingleton<NrptRuleStore>();
            services.AddSingleton<NrptRuleHandler>();

            // The pipes are transient, so each resolution creates a new server pipe, and the
            // singleton ProtectionPipeHandler keeps the one protection pipe it received for its
            // whole lifetime.
            services.AddTransient<IAsyncServerPipe>(CreateAsyncServerPipe);
            services.AddTransient<IProtectionServerPipe>(CreateProtectionServerPipe);
            services.AddTransient<IEnrollmentServicePipe>(CreateEnrollmentServerPipe);
        }

        private static IProtectionServerPipe CreateProtectionServerPipe(IServiceProvider serviceProvider)
        {
            return ServerPipeFactory.CreateProtectionPipe(
                serviceProvider.GetRequiredService<ILoggerFactory>()
            );
        }

        private static IAsyncServerPipe CreateAsyncServerPipe(IServiceProvider serviceProvider)
        {
            return ServerPipeFactory.Create(
                serviceProvider.GetRequiredService<ILoggerFactory>()
            );
        }

        private static IEnrollmentServicePipe CreateEnrollmentServerPipe(IServiceProvider serviceProvider)
        {
            return ServerPipeFactory.CreateEnrollmentPipe(
                serviceProvider.GetRequiredService<ILoggerFactory>()
            );
        }

        private static ProtectionPipeHandler CreateProtectionPipeHandler(IServiceProvider serviceProvider)
        {
            return new ProtectionPipeHandler(
                serviceProvider.GetRequiredService<ILoggerFactory>(),
                serviceProvider.GetRequiredService<IProtectionServerPipe>(),
                serviceProvider.GetRequiredService<ICommandMapper>()
            );
        }

        public static void CreateHostedService(IServiceCollection services)
        {
            // Scoped, so one instance of each connector service is shared within a DI scope.
            services.AddScoped<ConnectorService>();
            services.AddScoped<CloudConnectorService>(CreateCloudConnectorService);
            services.AddHostedService<MonitoringService>();
            services.AddHostedService<Worker>();
        }

        /// <summary>
        /// The last argument defers event-manager creation: the lambda captures serviceProvider and
        /// builds one for whatever IWsClient it is given.
        /// </summary>
        private static CloudConnectorService CreateCloudConnectorService(IServiceProvider serviceProvider)
        {
            return new CloudConnectorService(
                serviceProvider.GetRequiredService<IServiceLogger>(),
                serviceProvider.GetRequiredService<ICloudCommandMapper>(),
                serviceProvider.GetRequiredService<ServiceStore>(),
                serviceProvider.GetRequiredService<CloudStore>(),
                serviceProvider.GetRequiredService<SystemInformationProvider>(),
                (IWsClient wsClient) => CloudEventManagerFactory.Create(wsClient, serviceProvider)
            );
        }
    }
}
