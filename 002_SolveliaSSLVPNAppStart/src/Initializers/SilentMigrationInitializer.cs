/*
 * Runs a migration command without a GUI after the connection store has loaded its connections.
 * InitializeAsync starts the single-instance listener, subscribes to the store's ConnectionsLoaded
 * event, creates a logger, starts both pipes and attaches the async pipe handlers. It then loads
 * the connections through the connection handler into the store and marks the store initialized.
 * The command runs from ConnectionsLoaded, not on pipe connect. A pipe connect only detaches the
 * pipe handlers, and a failed command or failed reconnect closes with the failure exit code.
 * Dispose detaches the pipe handlers and stops both pipes.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.AppStart.Initializers;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.ComandLine;
using Solvelia.SSLVPN.Core.ComandLine.Commands;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Core.Utilities;
using System.Windows;
using System.Security;


namespace Solvelia.SSLVPN.AppStart.Initializers
{
    internal class SilentMigrationInitializer : CliCommandBase, IInitializer
    {
        private readonly IHost _host;
        private readonly CliOptions _cliOptions;
        private readonly CliCommandMapper _cliCommandMapper;
        private ILogger? _logger;
        private IProtectionPipeHandler? _syncClientPipe;
        private IAsyncPipeHandler? _asyncPipeClient;
        /// <summary>
        /// Its ConnectionsLoaded event starts the command, and InitializeAsync fills it with the
        /// loaded connections.
        /// </summary>
        private readonly IConnectionStore _connectionStore;
        /// <summary>
        /// Supplies the connection list that InitializeAsync hands to the store.
        /// </summary>
        private readonly IConnectionHandler _connectionHandler;
        public SilentMigrationInitializer(IHost host, CliOptions cliOptions)
        {
            _host = host;
            _cliOptions = cliOptions;
            _cliCommandMapper = host.Services.GetRequiredService<CliCommandMapper>();
            _connectionStore = host.Services.GetRequiredService<IConnectionStore>();
            _connectionHandler = host.Services.GetRequiredService<IConnectionHandler>();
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
        /// Only detaches the handlers, because the command waits on ConnectionsLoaded. After a
        /// connect, pipe disconnects and reconnect failures no longer close the application.
        /// </summary>
        private void OnConnected(object? sender, EventArgs e)
        {
            _logger?.LogInformation("Connected to async pipe");
            UnregisterEvents();
        }
        /// <summary>
        /// Reached only before the first connect, since OnConnected removes this handler. It exits
        /// with the success code, unlike SilentInitializer, which exits with failure here.
        /// </summary>
        private void OnDisconnected(object? sender, EventArgs e)
        {
            UnregisterEvents();
            _logger?.LogInformation("Disconnected from async pipe");

            CloseApplication((int)ExitCodes.Success);
        }
        private void OnReconnectFailedEvent(object? sender, EventArgs e)
        {
            _logger?.LogError("Failed reconnecting to service");
            CloseApplication((int)ExitCodes.Failed);
        }
        private ValueTask InitializeLogger()
        {
            try
            {
                // The logger category is SilentInitializer, so this class's messages appear under
                // that name.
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
        private Task StartPipes()
        {
            StartProtectionPipe();
            StartAsyncPipe();

            return Task.CompletedTask;
        }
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
        /// Fire-and-forget listener on the thread pool, using the WPF application dispatcher.
        /// </summary>
        private static void RunInstanceLinstener()
        {
            _ = Task.Run(() => SingleInstance.Listen(Application.Current.Dispatcher));
        }
        public async Task InitializeAsync()
        {
            RunInstanceLinstener();

            // Subscribed before the connections are initialized below, so a ConnectionsLoaded
            // raised during that step reaches OnConnectionsLoaded.
            _connectionStore.ConnectionsLoaded += OnConnectionsLoaded;

            await InitializeLogger();
            await StartPipes();

            RegisterEvents();

            // If loading or store initialization throws, Initialized is never set and the
            // exception propagates to the caller of InitializeAsync.
            var connections = await _connectionHandler.InitializeConnectionsAsync();

            await _connectionStore.IntializeConnectionsAsync(connections);
            // Set only after the store has taken the loaded connections.
            _connectionStore.Initialized = true;
        }
        /// <summary>
        /// Runs the mapped CLI command once the store reports its connections loaded.
        /// </summary>
        private async Task OnConnectionsLoaded()
        {
            await ProcessCliCommands();
        }
        /// <summary>
        /// Detaches only the pipe handlers; the ConnectionsLoaded subscription from InitializeAsync
        /// stays attached.
        /// </summary>
        public void Dispose()
        {
            UnregisterEvents();

            _asyncPipeClient?.Stop();
            _syncClientPipe?.Stop();
        }
    }
}
