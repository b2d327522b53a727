/*
 * Extension methods that register the client's services on a generic host builder, split into
 * logging, named-pipe IPC and core groups. Each method returns the builder so the calls chain, and
 * each only queues a ConfigureServices callback, so nothing is created until the host is built and
 * services are resolved. Singletons are created once on first resolution and then shared;
 * transient services are created anew on each resolution.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Core.Commands;
using Solvelia.SSLVPN.Core.Handler;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Core.Validation;
using Solvelia.SSLVPN.DataTransfere.Communication;
using Solvelia.SSLVPN.DataTransfere.Factories;
using Solvelia.SSLVPN.Logging.DbContexts;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Logging.Services;
using Solvelia.SSLVPN.Logging.Stores;
using Solvelia.SSLVPN.Core.Local;
using Solvelia.SSLVPN.RegistryProviders;


namespace Solvelia.SSLVPN.Core.Factories
{
    public static class CoreFactory
    {
        /// <summary>
        /// Resolves ILoggerFactory from the container, so a logging registration must exist when
        /// the pipe is first requested; GetRequiredService throws otherwise.
        /// </summary>
        private static IAsyncClientPipe CreateAsyncClientPipe(IServiceProvider serviceProvider) => ClientPipeFactory.Create(serviceProvider.GetRequiredService<ILoggerFactory>());
        private static IProtectionClientPipe CreateProtectionClientPipe(IServiceProvider serviceProvider) => ClientPipeFactory.CreateProtectionPipe(serviceProvider.GetRequiredService<ILoggerFactory>());

        public static IHostBuilder ConfigureLog(this IHostBuilder hostBuilder)
        {
            return hostBuilder.ConfigureServices((context, services) =>
            {
                services.AddTransient<ILoggingDbContextFactory, ClientDbContextFactory>();
                // The method group is used as the factory delegate, which receives the service
                // provider when the singleton is first resolved.
                services.AddSingleton<IDbDataService>(DbDataServiceFactory.CreateClient);
                services.AddSingleton<IClientLogger>(ClientLoggerFactory.Create);
                services.AddSingleton<ILogsStore, LogsStore>();
                services.AddSingleton<IWriteQueueService, WriteQueueService>();
            });
        }

        public static IHostBuilder ConfigureIPC(this IHostBuilder hostBuilder)
        {
            return hostBuilder.ConfigureServices((context, services) =>
            {
                // Pipe handlers and client pipes are singletons, so the whole process shares one
                // instance of each.
                services.AddSingleton<IAsyncPipeHandler, AsyncPipeHandler>();
                services.AddSingleton<IProtectionPipeHandler, ProtectionPipeHandler>();
                services.AddSingleton<IAsyncClientPipe>(CreateAsyncClientPipe);
                services.AddSingleton<IProtectionClientPipe>(CreateProtectionClientPipe);
            });
        }

        public static IHostBuilder ConfigureCoreServices(this IHostBuilder hostBuilder)
        {
            return hostBuilder.ConfigureServices((context, services) =>
            {
                // Transient, so each resolution creates a new provider; singletons that take it
                // keep the instance they were built with.
                services.AddTransient<IClientRegistryProvider>(serviceProvider => RegistryProviderFactory.CreateClientRegistryProvider());
                services.AddSingleton<IDiagnosisHandler, ClientDiagnosisHandler>();
                services.AddSingleton<IDatabaseHandler, DatabaseHandler>();
                services.AddTransient<IValidation, Validator>();
                services.AddTransient<IImportData, ImportData>();
                services.AddTransient<IExportData, ExportData>();
                services.AddSingleton<ILocalVersionChecker, LocalVersionChecker>();
                services.AddTransient<IDirectoryHandler, DirectoryHandler>();
                // The command mapper is built by CommandMapperFactory on every resolution.
                services.AddTransient<ICommandMapper>(CommandMapperFactory.Create);
                services.AddSingleton<IConnectionHandler, ConnectionHandler>();
                services.AddSingleton<IAppSettingsHandler, AppSettingsHandler>();
                services.AddSingleton<IConnectionStore, ConnectionStore>();
                // Built by hand through its four-argument constructor, which resolves the logger,
                // registry provider and both pipe handlers, so the ConfigureLog and ConfigureIPC
                // registrations must be present.
                services.AddSingleton<IAppFunctionsHandler, AppFunctionsHandler>(serviceProvider
                    => new AppFunctionsHandler(serviceProvider.GetRequiredService<IClientLogger>(),
                        serviceProvider.GetRequiredService<IClientRegistryProvider>(),
                        serviceProvider.GetRequiredService<IAsyncPipeHandler>(),
                        serviceProvider.GetRequiredService<IProtectionPipeHandler>()));
            });
        }
    }
}
