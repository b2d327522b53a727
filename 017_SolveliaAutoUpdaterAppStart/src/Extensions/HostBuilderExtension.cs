/*
 * Turns parsed CliOptions into a configured host builder. Silent mode registers only stores,
 * services and a SilentInitializer. Otherwise the GUI's states, navigators and pages are added
 * too, with a DefaultInitializer. Each initializer is a singleton built by a factory, so it is
 * only created when App first resolves IInitializer after the host is built.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Solvelia.AutoUpdater.AppStart.Initializers;
using Solvelia.AutoUpdater.Core.Extensions;
using Solvelia.AutoUpdater.Core.Models;
using Solvelia.AutoUpdater.Core.Registry;
using Solvelia.AutoUpdater.Core.Services;
using Solvelia.AutoUpdater.Core.Services.Files;
using Solvelia.AutoUpdater.GUI.Extensions;
using Solvelia.AutoUpdater.GUI.Navigations;
using Solvelia.AutoUpdater.GUI.Pages;
using System.Windows;

namespace Solvelia.AutoUpdater.AppStart.Extensions
{
    internal static class HostBuilderExtension
    {
        private static IHostBuilder ConfigureDefaultInitializer(this IHostBuilder hostBuilder)
        {
            return hostBuilder.ConfigureServices((context, services) =>
            {
                // The factory takes IHost from the container, which the generic host registers
                // itself, so the initializer can resolve its other services through it.
                services.AddSingleton<IInitializer>((e) => new DefaultInitializer(e.GetRequiredService<IHost>()));
            });
        }

        private static IHostBuilder ConfigureSilentInitializer(this IHostBuilder hostBuilder, CliOptions cliOptions)
        {
            return hostBuilder.ConfigureServices((context, services) =>
            {
                // cliOptions is captured by the lambda, so the same options object that chose
                // silent mode reaches the SilentInitializer.
                services.AddSingleton<IInitializer>((e) => new SilentInitializer(e.GetRequiredService<IHost>(), cliOptions));
            });
        }

        internal static IHostBuilder CreateBuilder(this CliOptions cliOptions, StartupEventArgs args)
        {
            if (cliOptions.SilentMode)
            {
                return Host.CreateDefaultBuilder(args.Args)
                    .ConfigureStores()
                    .ConfigureServices()
                    .ConfigureSilentInitializer(cliOptions);
            }
            else
            {
                // The command-line arguments are also handed to the default builder, which adds
                // them as a configuration source.
                return Host.CreateDefaultBuilder(args.Args)
                    .ConfigureStores()
                    .ConfigureServices()
                    .ConfigureStates()
                    .ConfigureNavigators()
                    .ConfigurePages()
                    .ConfigureDefaultInitializer();
            }
        }
    }
}
