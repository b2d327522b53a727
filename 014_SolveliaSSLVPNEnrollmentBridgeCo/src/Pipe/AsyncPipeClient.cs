/*
 * Client for the local named pipe SolveliaSslVpnEnrollmentPipe that reconnects on its own. Start
 * creates an AsyncPipeCreator and begins a 5 s connect; the creator's connect, disconnect and data
 * events are re-raised through the SynchronizationContext captured at construction. Reading starts
 * only when StartReceivingMessages is called. A failed create or any disconnect tears the pipe
 * down and retries after a short delay; after three retries without a successful connect,
 * ReconnectFailedEvent is raised and the application is closed.
 */
using System.ComponentModel;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.EventArguments;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Models;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Pipe
{
    using System;
    using System.Runtime.Versioning;
    using System.Threading;

    [SupportedOSPlatform("Windows")]
    public class AsyncPipeClient : IAsyncPipeClient
    {
        private AsyncPipeCreator? _pipe;
        private readonly SynchronizationContext? _synchronizationContext;
        public bool IsConnected
        {
            get => _pipe?.Pipe != null && _pipe.Pipe.IsConnected;
        }

        public event EventHandler<EventArgs>? ConnectedEvent;
        public event EventHandler<EventArgs>? DisconnectedEvent;
        public event EventHandler<AsyncPipeDataReceivedEventArgs>? DataReceivedEvent;
        public event EventHandler<EventArgs>? ReconnectFailedEvent;
        /// <summary>
        /// Retries left; decremented per reconnect attempt and reset to 3 when a connection
        /// succeeds.
        /// </summary>
        private int _connectRetry = 3;
        public AsyncPipeClient()
        {
            // Captured here so events raised later on pipe or timer threads are posted back to the
            // constructing thread's context.
            _synchronizationContext = AsyncOperationManager.SynchronizationContext;
        }

        private void RestartServerCallback(object? state)
        {
            ConsoleLogger.LogInformation("Async pipe trying to reconnect to service");
            var autoEvent = state as AutoResetEvent;
            // Example: starting at 3, three failed attempts in a row bring the count to 0, and the
            // next failure reaches the give-up branch below.
            if (_connectRetry > 0)
            {
                _connectRetry -= 1;
                // Signalled before StartClient so the waiting ReconnectToService can return and
                // dispose its timer.
                autoEvent?.Set();
                StartClient();
                return;
            }
            
            autoEvent?.Set();
            ReconnectFailedEvent?.Invoke(this, new System.EventArgs());
            ConsoleLogger.LogErrorAndCloseApplication("Async pipe failed connecting to service several times. Try restarting 'Solvelia VPN Client' and afterwards 'Solvelia EnrollmentBridge'", 1);
        }

        private void ReconnectToService(int waitTime)
        {
            try
            {
                StopClient();
                
                AutoResetEvent autoEvent = new AutoResetEvent(false);
                // One-shot timer (period -1); the calling thread blocks on the event until the
                // callback signals, so the using block cannot dispose the timer before it fires.
                using (new Timer(RestartServerCallback, autoEvent, waitTime, -1))
                {
                    autoEvent.WaitOne();
                }
            }
            catch (Exception ex)
            {
                ConsoleLogger.LogErrorAndCloseApplication("AN error occured while reconnecting to service", 1);
                ReconnectFailedEvent?.Invoke(this, new System.EventArgs());
            }
        }

        private void StartClient()
        {
            this._pipe = new AsyncPipeCreator();
            // "." targets the local machine.
            if (!this._pipe.CreateClient(".", "\\\\.\\pipe\\SolveliaSslVpnEnrollmentPipe"))
            {
                ConsoleLogger.LogWarning("Couldn't create async client pipe, trying again...");
                ReconnectToService(500);
                return;
            }

            RegisterEvents();
            // Returns at once; the connect runs asynchronously with a 5000 ms timeout and reports
            // through the registered events.
            this._pipe.Start(5000);
        }

        private void RegisterEvents()
        {
            if (_pipe == null)
            {
                ConsoleLogger.LogWarning("Could not register async pipe client events");
                return;
            }
            _pipe.ConnectedEvent += OnClientConnected;
            _pipe.DisconnectedEvent += OnClientDisconnected;
            _pipe.DataReceivedEvent += OnDataReceived;
        }

        private void UnregisterEvents()
        {
            if (_pipe == null)
            {
                ConsoleLogger.LogWarning("Could not unregister async pipe client events");
                return;
            }
            _pipe.ConnectedEvent -= OnClientConnected;
            _pipe.DisconnectedEvent -= OnClientDisconnected;
            _pipe.DataReceivedEvent -= OnDataReceived;
        }

        private void OnClientConnected(object? sender, EventArgs e)
        {
            _synchronizationContext?.Post(delegate(object? d)
            {
                _connectRetry = 3;
                this.ConnectedEvent?.Invoke(this, (EventArgs)d!);
            }, e);
        }

        private void OnClientDisconnected(object? sender, EventArgs e)
        {
            _synchronizationContext?.Post(delegate(object? d)
            {
                this.DisconnectedEvent?.Invoke(this, (EventArgs)d!);
                // Handlers see the disconnect before the 250 ms reconnect begins.
                ReconnectToService(250);
            }, e);
        }

        private void OnDataReceived(object? sender, AsyncPipeDataReceivedEventArgs e)
        {
            _synchronizationContext?.Post(delegate(object? d)
            {
                this.DataReceivedEvent?.Invoke(this, (AsyncPipeDataReceivedEventArgs) d!);
            }, e);
        }

        private void StopClient()
        {
            if (this._pipe == null)
                return;
            
            _pipe?.Stop();
            // Detaching keeps late events from the discarded creator away from this client.
            UnregisterEvents();
            _pipe = null;
        }

        public void Start()
        {
            StartClient();
        }

        public void Stop()
        {
            StopClient();
        }

        public void StartReceivingMessages()
        {
            _pipe?.StartReceivingMessages();
        }

        public async Task SendData(DataTransferCommand command)
        {
            // Without a pipe the command is neither sent nor disposed; otherwise SendAsync
            // disposes it.
            if (_pipe == null)
                return;
            
            await _pipe.SendAsync(command);
        }
    }
}
