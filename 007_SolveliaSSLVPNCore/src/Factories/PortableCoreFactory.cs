/*
 * Registers the portable variant of the client on a generic host builder: a portable store,
 * logging backed by a portable database context factory, and core services that swap in portable
 * handlers and database services. The portable set registers no IPC pipes, so AppFunctionsHandler
 * is built without pipe handlers. As with the other factory, each method only queues a
 * ConfigureServices callback and returns the builder for chaining.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Solvelia.SSLVPN.Core.Handler;
using Solvelia.SSLVPN.Core.Local;
using Solvelia.SSLVPN.Core.Portable.Data;
using Solvelia.SSLVPN.Core.Portable.DbContexts;
using Solvelia.SSLVPN.Core.Portable.Handler;
using Solvelia.SSLVPN.Core.Portable.Services;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Core.Validation;
using Solvelia.SSLVPN.Logging.DbContexts;
using Solvelia.SSLVPN.Logging.Services;
using Solvelia.SSLVPN.Logging.Stores;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Networks;
using Solvelia.SSLVPN.RegistryProviders;


namespace Solvelia.SSLVPN.Core.Factories
{
    public static class PortableCoreFactory
    {
        public static IHostBuilder ConfigurePortableStores(this IHostBuilder hostBuilder)
        {
            return hostBuilder.ConfigureServices((context, services) => { services.AddSingleton<IPortableStore, PortableStore>(); });
        }

        public static IHostBuilder ConfigurePortableLog(this IHostBuilder hostBuilder)
        {
            return hostBuilder.ConfigureServices((context, services) =>
            {
                // Registers the same logging interfaces as CoreFactory.ConfigureLog, but with the
                // portable context factory; if both groups are added, the later registration is
                // the one resolved for a single service.
                services.AddTransient<ILoggingDbContextFactory, PortableClientDbContextFactory>();
                services.AddSingleton<IDbDataService>(DbDataServiceFactory.CreateClient);
                services.AddSingleton<IClientLogger>(ClientLoggerFactory.Create);
                services.AddSingleton<ILogsStore, LogsStore>();
                services.AddSingleton<IWriteQueueService, WriteQueueService>();
            });
        }

        public static IHostBuilder ConfigurePortableCoreServices(this IHostBuilder hostBuilder)
        {
            return hostBuilder.ConfigureServices((context, services) =>
            {
                services.AddTransient<IClientRegistryProvider>(serviceProvider => RegistryProviderFactory.CreateClientRegistryProvider());
                services.AddTransient<IValidation, Validator>();
                services.AddTransient<IImportData, ImportData>();
                services.AddTransient<IExportData, ExportData>();
                // The portable diagnosis, database and connection handlers fill the same
                // interfaces the core factory registers, so code that resolves those interfaces
                // works with either set.
                services.AddSingleton<IDiagnosisHandler, PortableClientDiagnosisHandler>();
                services.AddSingleton<IDatabaseHandler, PortableDatabaseHandler>();
                services.AddSingleton<IPortableDbContextFactory, PortableDbContextFactory>();
                services.AddSingleton<IDbConnectionsService, DbConnectionsService>();
                services.AddSingleton<IDbAppSettingsService, DbAppSettingsService>();
                services.AddSingleton<IConnectionHandler, PortableConnectionHandler>();
                services.AddSingleton<IAppSettingsHandler, PortableAppSettingsHandler>();
                // Uses the two-argument constructor, which takes only the logger and the registry
                // provider.
                services.AddSingleton<IAppFunctionsHandler, AppFunctionsHandler>(serviceProvider
                    => new AppFunctionsHandler(serviceProvider.GetRequiredService<IClientLogger>(),
                        serviceProvider.GetRequiredService<IClientRegistryProvider>()));
                services.AddSingleton<IConnectionStore, ConnectionStore>();
                services.AddSingleton<IPortableAppFunctionsHandler, PortableAppFunktionsHandler>();
                // The network monitor singleton comes from NetworkServicesFactory, which is called
                // with the service provider.
                services.AddSingleton<INetworkMonitor>(NetworkServicesFactory.CreateNetworkMonitor);
                // Scoped, so each service scope created from the provider gets its own connector
                // service instance.
                services.AddScoped<IPortableConnectorService, PortableConnectorService>();
            });
        }
    }
}
