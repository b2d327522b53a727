/*
 * Runs the WPF application's startup and shutdown around a generic host. OnStartup claims the
 * single-instance mutex, parses the command line, builds and starts the host, prepares the
 * directories and then hands control to an initializer chosen from the parsed options. OnExit
 * undoes this in reverse order: it disposes the initializer, stops and disposes the host and
 * releases the mutex last. While the host exists, OnSessionEnding can cancel a system shutdown if
 * the settings ask for it and a connection is up.
 */
namespace Solvelia.SSLVPN.AppStart
{
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Hosting;
    using Microsoft.Extensions.Logging;
    using Solvelia.SSLVPN.AppStart.Factories;
    using Solvelia.SSLVPN.AppStart.Initializers;
    using Solvelia.SSLVPN.Core;
    using Solvelia.SSLVPN.Core.ComandLine;
    using Solvelia.SSLVPN.Core.Stores;
    using Solvelia.SSLVPN.Core.Utilities;
    using Solvelia.SSLVPN.Gui.Stores;
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Interaktionslogik für App.xaml.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Stays null until the command-line options have parsed, so OnExit and OnSessionEnding
        /// must test it before use.
        /// </summary>
        private IHost _host;
        private ILogger _logger;
        private IInitializer _initializer;
        /// <summary>
        /// Filled by SingleInstance.Create and handed back to SingleInstance.Release, both by
        /// reference.
        /// </summary>
        private Mutex _mutex;

        public App()
        {
            // Set in the constructor so that software-only rendering applies to every window in
            // the process before any of them renders.
            RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
        }

        /// <summary>
        /// Because this override is async void, WPF does not wait for it. base.OnStartup is reached
        /// only after the initializer's InitializeAsync has completed.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs args)
        {
            // Initialize unique mutex
            if (!SingleInstance.Create(ref _mutex))
            {
                // Exit code 1 when another instance already holds the mutex. The Shutdown still
                // leads to OnExit, where the null initializer and host are skipped.
                Current.Shutdown(1);
                return;
            }

            // Create temporary logger
            var loggerFactory = LoggerFactory.Create(
                builder =>
                {
                    builder.AddConsole();
                });

            // The console logger is kept for the whole lifetime, so OnSessionEnding and the mutex
            // release can still log after the host exists.
            _logger = loggerFactory.CreateLogger<App>();

            // Parse cli-options
            var options = await CommandLineParserFactory.Create().ParseAsync(args.Args);

            // Check if unusable option was passed
            if (options.Startup == StartupType.FailedCommandLineArgs)
            {
                _logger.LogError(13003, "Failed start application, exception: '{ex}'", options.ErrorMessage);
                Current.Shutdown(1);
                return;
            }

            // Initialize host for services
            _host = HostBuilderFactory.CreateBuilder(options, args)
                .Build();

            // Start IHost
            await _host.StartAsync();

            // Create and initialize directories
            var dirHandler = _host.Services.GetRequiredService<IDirectoryHandler>();
            // Directories are created after the host has started and before the initializer runs.
            dirHandler.Initialize();

            // Create suitable initializer
            _initializer = InitializerFactory.CreateInitializer(_host, options);
            // Kept in a field so that OnExit can dispose it.
            await _initializer.InitializeAsync();

            base.OnStartup(args);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Disposed before the host stops, so the host services the initializer uses are still
            // running.
            _initializer?.Dispose();

            // Dispose host if set
            using (_host)
            {
                // A using block accepts null, so the check guards only the StopAsync call.
                if (_host != null)
                {
                    // StopAsync runs on a pool thread, so its continuations do not need the UI
                    // thread that is blocked here waiting for the result.
                    Task.Run(() => _host.StopAsync()).GetAwaiter().GetResult();
                }
            }

            // Release mutex at very bottom
            SingleInstance.Release(ref _mutex, _logger);

            base.OnExit(e);
        }

        protected override void OnSessionEnding(SessionEndingCancelEventArgs e)
        {
            if (_host == null)
            {
                // There is nothing to check if shutdown happens before the host was built.
                base.OnSessionEnding(e);
                return;
            }

            bool anyConnected = false;
            var applicationStore = _host.Services.GetRequiredService<ApplicationStore>();
            var connectionStore = _host.Services.GetRequiredService<IConnectionStore>();

            try
            {
                // If this throws, anyConnected stays false and the shutdown is not blocked.
                anyConnected = connectionStore.AnyConnected();
            }
            catch (Exception ex)
            {
                _logger?.LogError(13002, "Error occured while closing application via tray icon, exception: '{ex}'", ex.Message);
            }

            // USER SHUTTING DOWN BY TELLING HIM / WINDOWS UPDATE, ...
            // SETTINGS ARE SET AND ANY VPN CONNECTION IS SET, ON EXIT IT WILL DISPOSE ALL CONNECTIONS
            if ((e.ReasonSessionEnding == ReasonSessionEnding.Shutdown && applicationStore.Settings.BlockShutdown) && anyConnected)
            {
                // BLOCK SHUTDOWN
                e.Cancel = true;

                // BRING UP MAIN WINDOW
                applicationStore.ShowMainWindow();
            }

            base.OnSessionEnding(e);
        }
    }
}
