/*
 * Runs one command-line command without a GUI, once the async service pipe connects.
 * InitializeAsync starts the single-instance listener, creates a logger, starts the protection and
 * async pipes, and then subscribes to the async pipe's connect, disconnect and reconnect-failure
 * events. The first connect removes all three handlers, runs the command mapped from the options
 * and then initializes app settings. A failed command or a failed reconnect closes the application
 * with the failure exit code. Dispose detaches the handlers and stops both pipes.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.AppStart.Initializers;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.ComandLine;
using Solvelia.SSLVPN.Core.ComandLine.Commands;
using Solvelia.SSLVPN.Core.Utilities;
using System.Windows;
using System.Security;


namespace Solvelia.SSLVPN.AppStart.Initializers
{
    internal class SilentInitializer : CliCommandBase, IInitializer
    {
        private readonly IHost _host;
        private readonly IAppSettingsHandler _appSettingsHandler;
        private readonly CliOptions _cliOptions;
        private readonly CliCommandMapper _cliCommandMapper;
        /// <summary>
        /// Stays null if logger creation fails; every log call uses ?. and is then skipped.
        /// </summary>
        private ILogger? _logger;
        private IProtectionPipeHandler? _syncClientPipe;
        private IAsyncPipeHandler? _asyncPipeClient;
        public SilentInitializer(IHost host, CliOptions cliOptions)
        {
            _host = host;
            _cliOptions = cliOptions;
            _cliCommandMapper = host.Services.GetRequiredService<CliCommandMapper>();
            _appSettingsHandler = host.Services.GetRequiredService<IAppSettingsHandler>();
        }
        private void RegisterEvents()
        {
            if (_asyncPipeClient == null)
                return;
            _asyncPipeClient.ConnectedEvent += OnConnected;
            _asyncPipeClient.DisconnectedEvent += OnDisconnected;
            _asyncPipeClient.ReconnectFailedEvent += OnReconnectFailedEvent;
        }
        private void UnregisterEvents()
        {
            if (_asyncPipeClient == null)
                return;
            _asyncPipeClient.ConnectedEvent -= OnConnected;
            _asyncPipeClient.DisconnectedEvent -= OnDisconnected;
            _asyncPipeClient.ReconnectFailedEvent -= OnReconnectFailedEvent;
        }
        /// <summary>
        /// An async void event handler. The handlers are detached before the command is awaited, so
        /// a disconnect during or after the command no longer triggers the failure exit in
        /// OnDisconnected.
        /// </summary>
        private async void OnConnected(object? sender, EventArgs e)
        {
            _logger?.LogInformation("Connected to async pipe");
            UnregisterEvents();
            await ProcessCliCommands();
            // Runs after ProcessCliCommands returns. Its own catch keeps a settings failure from
            // escaping this async void handler.
            InitializeAppSettings();
        }
        private void InitializeAppSettings()
        {
            try
            {
                _appSettingsHandler.Initialize();
            }
            catch (Exception e)
            {
                // Only the exception message is logged, not the stack trace.
                _logger?.LogError("Error initializing app settings, Exception: {ex}", e.Message);
            }
        }
        private void OnDisconnected(object? sender, EventArgs e)
        {
            UnregisterEvents();
            _logger?.LogInformation("Disconnected from async pipe");

            // The handlers are only attached before any connect, so the command never ran and the
            // disconnect counts as failure.
            CloseApplication((int)ExitCodes.Failed);
        }
        private void OnReconnectFailedEvent(object? sender, EventArgs e)
        {
            _logger?.LogError("Failed reconnecting to service");
            CloseApplication((int)ExitCodes.Failed);
        }
        /// <summary>
        /// Returns a completed ValueTask; any exception during resolution is swallowed and leaves
        /// _logger null.
        /// </summary>
        private ValueTask InitializeLogger()
        {
            try
            {
                _logger = _host.Services.GetRequiredService<ILoggerFactory>().CreateLogger<SilentInitializer>();
            }
            catch (Exception)
            {
                // ignored
            }
            return ValueTask.CompletedTask;
        }

        private void StartProtectionPipe()
        {
            _syncClientPipe = _host.Services.GetRequiredService<IProtectionPipeHandler>();
            _syncClientPipe.Start(true);
        }
        private void StartAsyncPipe()
        {
            _asyncPipeClient = _host.Services.GetRequiredService<IAsyncPipeHandler>();

            _asyncPipeClient.Start(true);
        }
        /// <summary>
        /// Synchronous despite the Task return. The protection pipe is resolved and started before
        /// the async pipe.
        /// </summary>
        private Task StartPipes()
        {
            StartProtectionPipe();
            StartAsyncPipe();

            return Task.CompletedTask;
        }
        /// <summary>
        /// A type the mapper does not know gives ArgumentNullException, and a command whose
        /// CanExecute is false gives SecurityException. ProcessCliCommands catches both.
        /// </summary>
        private async Task ExecuteCliCommand()
        {
            var command = _cliCommandMapper.CreateCliCommand(_cliOptions.Type);

            if (command is null)
                throw new ArgumentNullException($"Couldn't find command: {_cliOptions.Type}");

            if (!command.CanExecute())
                throw new SecurityException($"Insuffient rights for command: {_cliOptions.Type}");

            await command.Execute(_cliOptions);
        }
        /// <summary>
        /// Any failure, lookup, rights or execution, is logged and turned into a close with the
        /// failure exit code.
        /// </summary>
        private async Task ProcessCliCommands()
        {
            try
            {
                await ExecuteCliCommand();
            }
            catch (Exception ex)
            {
                _logger?.LogError("Failed execute command, '{ex}'", ex.Message);
                CloseApplication((int)ExitCodes.Failed);
            }
        }
        /// <summary>
        /// The listener task is discarded, so it runs on the thread pool without being awaited. It
        /// receives the WPF application dispatcher read inside the lambda.
        /// </summary>
        private static void RunInstanceLinstener()
        {
            _ = Task.Run(() => SingleInstance.Listen(Application.Current.Dispatcher));
        }
        /// <summary>
        /// Events are attached only after StartPipes has assigned _asyncPipeClient; RegisterEvents
        /// does nothing while it is null.
        /// </summary>
        public async Task InitializeAsync()
        {
            RunInstanceLinstener();

            await InitializeLogger();
            await StartPipes();

            RegisterEvents();
        }
        /// <summary>
        /// Before InitializeAsync runs, the null checks make this do nothing. Detaching handlers
        /// that were already removed on connect is a no-op for C# events.
        /// </summary>
        public void Dispose()
        {
            UnregisterEvents();

            _asyncPipeClient?.Stop();
            _syncClientPipe?.Stop();
        }
    }
}
