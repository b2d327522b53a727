/*
 * Builds the generic host with one of two service sets, chosen by the parsed startup type.
 * Enrollment, Silent and Migration startups get a slim host with IPC, core services, log and CLI
 * command mapping. Any other startup gets the full GUI host, which also adds the tray icon,
 * states, pages, stores, the settings, cloud and information tabs, the main window, and its own
 * console logging setup. Each Configure step is an IHostBuilder extension, so the steps chain and
 * their registrations add up in chain order.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Core.ComandLine;
using Solvelia.SSLVPN.Core.Factories;
using Solvelia.SSLVPN.Gui.Factories;
using System.Windows;
using Solvelia.SSLVPN.Gui.Pages.TrayIcon;
using Microsoft.Extensions.Logging.Console;


namespace Solvelia.SSLVPN.AppStart.Factories
{
    internal static class HostBuilderFactory
    {
        private static IHostBuilder ConfigureStartupServices(this IHostBuilder hostBuilder)
        {
            return hostBuilder.ConfigureServices((context, services) =>
            {
                services.AddSingleton<TrayIconService>();
            });
        }
        private static IHostBuilder ConfigureLogger(this IHostBuilder hostBuilder)
        {
            return hostBuilder.ConfigureLogging((hostingContext, logging) =>
            {
                // Removes the providers that Host.CreateDefaultBuilder registered earlier, so the
                // console provider below is the only output.
                logging.ClearProviders();

                logging.AddConsole(options =>
                {
                    options.LogToStandardErrorThreshold = LogLevel.Error;
                });
                // These category filters match by namespace prefix and hold the listed categories
                // to Error and above. Every other category still logs from Information up.
                logging.AddFilter("Solvelia.SSLVPN.Core.Handler.AppFunctionsHandler", LogLevel.Error);
                logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Error);
                logging.AddFilter("Solvelia.SSLVPN.AppStart", LogLevel.Error);
                logging.AddFilter("Solvelia.SSLVPN.AppStart.App", LogLevel.Error);
                logging.AddFilter("Solvelia.SSLVPN.DataTransfere", LogLevel.Error);

                logging.SetMinimumLevel(LogLevel.Information);
            });
        }
        private static IHostBuilder CreateDefaultBuilder(StartupEventArgs args)
        {
            return Host.CreateDefaultBuilder(args.Args)
                       .ConfigureLogger()
                       .ConfigureIPC()
                       .ConfigureCoreServices()
                       .ConfigureLog()
                       .ConfigureStartupServices()
                       .ConfigureStates()
                       .ConfigurePages()
                       .ConfigureStores()
                       .ConfigureSettingsTabs()
                       .ConfigureCloudTabs()
                       .ConfigureInformationTabs()
                       .ConfigureMainWindow();
        }
        /// <summary>
        /// Never calls ConfigureLogger, so a silent run keeps the logging providers and levels that
        /// Host.CreateDefaultBuilder sets up.
        /// </summary>
        private static IHostBuilder CreateSilentBuilder(StartupEventArgs args)
        {
            return Host.CreateDefaultBuilder(args.Args)
                       .ConfigureIPC()
                       .ConfigureCoreServices()
                       .ConfigureLog()
                       .ConfigureCliCommandMapper();
        }
        /// <summary>
        /// Example: options.Startup == StartupType.Migration takes CreateSilentBuilder. A startup
        /// value not listed here falls to the full GUI builder.
        /// </summary>
        public static IHostBuilder CreateBuilder(this CliOptions options, StartupEventArgs args)
        {
            return options.Startup switch
            {
                StartupType.Enrollment => CreateSilentBuilder(args),
                StartupType.Silent => CreateSilentBuilder(args),
                StartupType.Migration => CreateSilentBuilder(args),
                _ => CreateDefaultBuilder(args),
            };
        }
    }
}
