/*
 * Starts the WPF application from its command line. The arguments are parsed into CliOptions and a
 * generic host is built from them. The IInitializer that the host registers is resolved and run
 * before the host starts. On exit the initializer is disposed, then the host is stopped and
 * disposed.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Solvelia.AutoUpdater.AppStart.Extensions;
using Solvelia.AutoUpdater.AppStart.Initializers;
using Solvelia.AutoUpdater.Core.Extensions;
using Solvelia.AutoUpdater.Core.Models;
using Solvelia.AutoUpdater.Core.Utils;
using System.Windows;

namespace Solvelia.AutoUpdater.AppStart
{
    public partial class App : Application
    {
        private IHost? _host;

        private ICommandLineParser? _commandLineParser;

        private IInitializer? _initializer;

        private CliOptions? CliOptions { get; set; }

        protected override async void OnStartup(StartupEventArgs e)
        {
            _commandLineParser = CommandLineParserFactory.CreateCommandLineParser();

            // A null result means the arguments were invalid. CheckOptionsAsync logs this and
            // requests shutdown but cannot end this method, so the null host check below is what
            // returns early.
            CliOptions = await _commandLineParser.ParseAsync(e.Args);
            await CheckOptionsAsync();

            _host = CliOptions?.CreateBuilder(e).Build();

            if (_host == null)
            {
                Current.Shutdown();
                return;
            }

            _initializer = _host.Services.GetRequiredService<IInitializer>();
            // Initialize is async void, so it returns at its first await and the host starts while
            // the update check may still be running.
            _initializer.Initialize();

            await _host.StartAsync();

            base.OnStartup(e);
        }

        protected override async void OnExit(ExitEventArgs e)
        {
            _initializer?.Dispose();

            using (_host)
            {
                if (_host != null)
                {
                    await _host.StopAsync();
                }
            }

            base.OnExit(e);
        }

        private Task CheckOptionsAsync()
        {
            if (CliOptions == null)
            {
                LoggingExtension.WriteError("Invalid cli arguments.");
                Current.Shutdown();
            }

            return Task.CompletedTask;
        }
    }
}
