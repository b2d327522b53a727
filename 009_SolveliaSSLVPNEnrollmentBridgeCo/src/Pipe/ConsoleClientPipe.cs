/*
 * Connects to a local named pipe for reading and raises each received text line through the static
 * DataReveivedEvent. StartClientPipe creates the pipe and its StreamReader, then tries to connect;
 * on success it raises ConnectedEvent, whose handler runs the read loop on the same thread until
 * the pipe disconnects. Only then is a timer started that, once the pipe is gone, raises
 * DisconnectedEvent to release the reader and pipe. The Stop flag, set on failure or
 * disconnection, is what the caller polls to end the process.
 */
using System.IO.Pipes;
using System.Reflection.PortableExecutable;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.EnrollmentBridge.ConsoleLog.Pipe
{
    internal class ConsoleClientPipe
    {
        /// <summary>
        /// Each attempt waits up to 3000 ms, so a connection that keeps timing out gives up after
        /// about 9 seconds.
        /// </summary>
        private const int _maxRetry = 3;

        private readonly string _pipeName;
        private StreamReader? _logger;
        private NamedPipeClientStream? _clientPipe;

        private bool _stop;
        public bool Stop { get { return _stop; } }

        private Timer? _disconnectingTimer;

        public static event Action<string> DataReveivedEvent;
        public event Action ConnectedEvent;
        public event Action DisconnectedEvent;

        public ConsoleClientPipe(string pipeName) 
        {
            _pipeName = pipeName;
        }

        private void OnConnected() 
        {
            _ = StartReading();
        }
        private void OnDisconnected() 
        {
            StopClientPipe();
            _stop = true;
        }

        private void RegisterEvents() {
            ConnectedEvent += OnConnected;
            DisconnectedEvent += OnDisconnected;
        }

        private void UnregisterEvents() {
            ConnectedEvent -= OnConnected;
            DisconnectedEvent -= OnDisconnected;
        }


        private void CreateClientPipe() 
        {
            if (_clientPipe == null) 
            {
                // "." names the local machine, and direction In makes this end read-only.
                _clientPipe = new(".",_pipeName, PipeDirection.In);
            }
            // Handlers are added on each call, even when the pipe already exists; StopPipe removes
            // them.
            RegisterEvents();
        }

        private void CreateLoggingReader() 
        {
            if (_clientPipe == null) 
            {
                return;            
            }

            _logger = new StreamReader(_clientPipe);
        }
        private async Task<bool> TryConnect() 
        {
            if (_clientPipe == null) 
            { 
                return false; 
            }

            for (int count = 0; count < _maxRetry; count++) 
            {
                try
                {
                    await _clientPipe.ConnectAsync(3000);
                }
                catch (Exception) 
                {
                    await Console.Out.WriteLineAsync($"{count + 1}. attempt to connect failed");
                }

                // A failed attempt is reported and the loop goes on; success is judged by
                // IsConnected rather than by whether an exception was thrown.
                if (_clientPipe.IsConnected) 
                {
                    return true;
                }
            }

            await Console.Out.WriteLineAsync("Failed to connect, closing console...");
            _stop = true;
            return false;
        }

        /// <summary>
        /// Runs synchronously despite returning Task: the loop holds the thread that raised
        /// ConnectedEvent until IsConnected is false. Empty or null reads and lines equal to the
        /// pipe name are not forwarded.
        /// </summary>
        private Task StartReading() 
        {
            if (_clientPipe == null || _logger == null) 
            {
                return Task.CompletedTask;
            }

            while (_clientPipe.IsConnected)
            {
                string? _serverData = _logger.ReadLine();
                if (!string.IsNullOrEmpty(_serverData) && !_serverData.Equals(_pipeName)) 
                {
                    DataReveivedEvent?.Invoke(_serverData);
                }
            }
            return Task.CompletedTask;
        }

        private void StopPipe() 
        { 
            UnregisterEvents();
            try
            {
                _clientPipe?.Flush();
                _clientPipe?.Close();
                _clientPipe?.Dispose();
                // With the field null, later StopClientPipe calls, such as the one from the exit
                // handler, do nothing to the pipe.
                _clientPipe = null;
            }
            catch (Exception) 
            {
                _clientPipe?.Dispose();
                _clientPipe = null;
            }

        }

        private void StopLoggingReader() 
        {
            try
            {
                _logger?.Close();
                _logger?.Dispose();
                _logger = null;
            }
            catch
            {
                _logger?.Dispose();
                _logger = null;
            }
        }

        private void IsDisconnectingCallback(object? state) 
        {
            if (_clientPipe == null || !_clientPipe.IsConnected)
            {
                _disconnectingTimer?.Dispose();
                _disconnectingTimer = null;
                DisconnectedEvent?.Invoke();
                _stop = true;
            }
        }

        private void IsDisconnectingTimer()
        {
            // First check after 100 ms, then every 10 ms, until the callback finds the pipe gone
            // and disposes the timer.
            _disconnectingTimer = new Timer(IsDisconnectingCallback, null, 100, 10);
        }

        public async Task StartClientPipe() 
        {
            CreateClientPipe();
            CreateLoggingReader();
            
            bool _isConnected = await TryConnect();

            try
            {
                if (_isConnected)
                {
                    ConnectedEvent?.Invoke();
                }
                else
                {
                    // After this the handlers are removed, so the timer below finds no pipe and
                    // only sets Stop.
                    StopClientPipe();
                }
            }
            catch (Exception) 
            {
                await Console.Out.WriteLineAsync("An error occured while connecting to the vpn client");
            }

            IsDisconnectingTimer();
        }

        public void StopClientPipe() 
        {
            StopLoggingReader();
            StopPipe();
        }
    }
}
