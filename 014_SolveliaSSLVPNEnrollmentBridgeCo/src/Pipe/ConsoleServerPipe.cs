/*
 * Server end of the log pipe to the console process. Each instance names its pipe with a fresh
 * GUID, whose bytes also serve as the heartbeat. StartServerPipe creates a single-instance server,
 * runs the caller's callback so the client can be launched, and waits for it; on connect,
 * OnConnected wraps the pipe in an auto-flushing StreamWriter and starts a 10 ms heartbeat. A
 * failed heartbeat write or a lost connection stops the timer and raises DisconnectedEvent.
 * WriteMessage and the heartbeat share _writeLock, so their bytes never interleave.
 */
using System.IO.Pipes;
using System.Runtime.Versioning;
using System.Text;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Pipe
{
    [SupportedOSPlatform("Windows")]
    internal class ConsoleServerPipe
    {
        private readonly string _pipeName;
        private StreamWriter? _logger;
        private NamedPipeServerStream? _serverPipe;
        private byte[] _ping;
        private Timer? _checkDisconnectTimer;
        private readonly object _writeLock = new object();
        
        public event Action? ConnectEvent;
        public event Action? DisconnectedEvent;

        public StreamWriter? Logger
        {
            get => _logger;
            set => _logger = value;
        }

        public string PipeName
        {
            get => _pipeName;
        }

        public bool IsConnected
        {
            get => _serverPipe != null && _serverPipe.IsConnected;
        }

        public ConsoleServerPipe()
        {
            // Fixed for the instance's lifetime, so a recreated pipe keeps the name already passed
            // to the console process.
            _pipeName = Guid.NewGuid().ToString();
            _ping = Encoding.UTF8.GetBytes(_pipeName);
        }

        /// <summary>
        /// called, when client is connected to server and writer in initialized, setups events
        /// after connection has been established to client pipe
        /// </summary>
        private void OnConnected()
        {
            CreateLoggingWriter();
            CheckDisconnectTimer();
        }

        private void RegisterEvents()
        {
            // Added on every start and removed in StopPipe, so restarts don't stack duplicate
            // handlers.
            ConnectEvent += OnConnected;
        }

        private void UnregisterEvents()
        {
            ConnectEvent -= OnConnected;
        }

        /// <summary>
        /// creates an server pipe for logging or messaging
        /// only works with the intended client pipe on the other side
        /// </summary>
        private void CreateServerPipe()
        {
            // One instance per name, so a new server with this name can only be created after the
            // previous one is disposed.
            _serverPipe = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 1);
        }

        /// <summary>
        /// Creates a logging writer, that builds the intended
        /// connection of logging or message to the client pipe
        /// </summary>
        private void CreateLoggingWriter()
        {
            if (_serverPipe == null)
                return;
            _logger = new StreamWriter(_serverPipe);
            _logger.AutoFlush = true;
        }

        private void CheckDisconnectTimer()
        {
            // Started only after a client connects, since a disconnected pipe makes the callback
            // raise DisconnectedEvent at once.
            _checkDisconnectTimer = new Timer(CheckDisconnectCallback, null, 100, 10);
        }

        
        private void CheckDisconnectCallback(object? state)
        {
            if (_serverPipe != null && _serverPipe.IsConnected)
            {
                try
                {
                    lock (_writeLock)
                    {
                        // Writing fails once the client end is gone, so a broken pipe is caught
                        // here.
                        _serverPipe.Write(_ping);
                        _logger?.WriteLine("");
                    }
                }
                catch (Exception)
                {
                    _checkDisconnectTimer?.Dispose();
                    _checkDisconnectTimer = null;
                    DisconnectedEvent?.Invoke();
                }
                    
            }
            else
            {
                _checkDisconnectTimer?.Dispose();
                _checkDisconnectTimer = null;
                DisconnectedEvent?.Invoke();
            }

        }

        private Task StopPipe()
        {
            UnregisterEvents();
            try
            {
                // Disconnect can throw, for instance when closing the writer has already closed
                // the stream; the error is ignored so disposal still runs.
                _serverPipe?.Disconnect();
            }
            catch (Exception ex)
            {
                
            }
            _serverPipe?.Dispose();
            _serverPipe = null;

            
            return Task.CompletedTask;
        }

        private Task StopLoggingWriter()
        {
            try
            {
                // Closing the StreamWriter also closes the pipe stream it wraps.
                _logger?.Close();
                _logger?.Dispose();
                _logger = null;
                
            }
            catch
            {
                _logger?.Dispose();
                _logger = null;
            }
            
            return Task.CompletedTask;
        }

        /// <summary>
        /// wait asynchronous until client connects then establish the intended communication
        /// </summary>
        public async Task WaitForConnection()
        {
            if (_serverPipe == null)
                return;
            await _serverPipe.WaitForConnectionAsync();
            
            // OnConnected was subscribed first, so the writer exists before later subscribers such
            // as ConsoleLogHandler's replay run.
            if (_serverPipe.IsConnected)
            {
                ConnectEvent?.Invoke();
            }
        }

        /// <summary>
        /// writes message to logging pipe
        /// </summary>
        public bool WriteMessage(string msg)
        {
            // Returns false only when no writer exists; when the pipe isn't connected the message
            // is shown in a WPF message box and true is still returned.
            if (_logger == null)
                return false;
            if (_serverPipe != null && _serverPipe.IsConnected)
            {
                lock (_writeLock)
                {
                    _logger.WriteLine(msg);
                    // Blocks until the client has read everything written, while still holding the
                    // lock.
                    _serverPipe?.WaitForPipeDrain();
                    _logger.Flush();
                }
            }
            else
            {
                System.Windows.MessageBox.Show(msg);
            }
                

            return true;
        }
        
        /// <summary>
        /// starts pipe for communication with the console process
        /// </summary>
        public async void StartServerPipe(Action? processCallback)
        {
            // The pipe must exist before the callback runs so that a launched client has something
            // to connect to.
            CreateServerPipe();
            processCallback?.Invoke();

            RegisterEvents();
            try
            {
                // The method is async void and returns to its caller here, before any client
                // connects; exceptions from the wait are swallowed.
                await WaitForConnection();
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Disconnects pipe for communication with the console process
        /// </summary>
        public async Task StopServerPipe()
        {
            await StopLoggingWriter();
            await StopPipe();
        }
        
    }
}
