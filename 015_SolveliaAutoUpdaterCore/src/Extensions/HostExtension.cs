/*
 * Registers the updater's services and stores with a generic host's dependency container, each
 * method adding one group and returning the same builder for chaining. All services and both
 * stores are singletons, so every service shares one ConfigurationStore and one UpdaterStore. The
 * registry provider is transient, so each resolve gets a new instance that reads through those
 * shared stores.
 */
using System.Runtime.Versioning;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Solvelia.AutoUpdater.Core.Registry;
using Solvelia.AutoUpdater.Core.Services;
using Solvelia.AutoUpdater.Core.Services.Download;
using Solvelia.AutoUpdater.Core.Services.Files;
using Solvelia.AutoUpdater.Core.Services.Installation;
using Solvelia.AutoUpdater.Core.Services.Validation;
using Solvelia.AutoUpdater.Core.Services.Versions;
using Solvelia.AutoUpdater.Core.Stores;

namespace Solvelia.AutoUpdater.Core.Extensions
{
    public static class HostExtension
    {
        [SupportedOSPlatform("Windows")]
        public static IHostBuilder ConfigureServices(this IHostBuilder hostBuilder)
        {
            hostBuilder.ConfigureServices((context, services) =>
            {
                services.AddSingleton<IFileService, FileService>();
                services.AddSingleton<IValidationService, ValidationService>();
                services.AddSingleton<IDownloadService, DownloadService>();
                services.AddSingleton<IUpdateService, UpdateService>();
                services.AddSingleton<IInstallationService, InstallationService>();
                services.AddSingleton<IVersionService, VersionService>();
                services.AddTransient<IRegistryProvider, RegistryProvider>();
            });

            return hostBuilder;
        }
        
        /// <summary>
        /// Needed alongside ConfigureServices, because the service and registry provider
        /// constructors take both stores as dependencies.
        /// </summary>
        public static IHostBuilder ConfigureStores(this IHostBuilder hostBuilder)
        {
            hostBuilder.ConfigureServices((context, services) =>
            {
                services.AddSingleton<ConfigurationStore>();
                services.AddSingleton<UpdaterStore>();
            });

            return hostBuilder;
        }
        
    }
}
