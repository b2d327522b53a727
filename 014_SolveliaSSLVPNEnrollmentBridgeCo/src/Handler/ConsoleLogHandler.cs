/*
 * Mirrors application log messages into a separate console process over a named pipe. The
 * constructor builds a ConsoleServerPipe and an unstarted Process whose only argument is that
 * pipe's name. StartConsolePipes starts the server pipe, whose callback launches the process and
 * polls for its window handle, and then hooks ConsoleLogger.LogEvent. Messages logged while no
 * client is connected wait in a static backlog, and every message is also kept in restartList. On
 * a disconnect the pipe is recreated, the process relaunched and the whole history replayed, until
 * OnCloseEvent or StopConsolePipes marks the handler disposed.
 */
using System.Diagnostics;
using System.IO.Pipes;
using System.Security.Principal;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Pipe;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.NativeMethods;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Handler
{
    using System;
    using System.IO;
    using System.Runtime.Versioning;

    [SupportedOSPlatform("Windows")]
    public class ConsoleLogHandler
    {
        private IntPtr _consoleWindowHandle = IntPtr.Zero;
        /// <summary>
        /// Every message ever logged, in order; it is replayed in full after each reconnect and
        /// never trimmed.
        /// </summary>
        private List<string> restartList = new List<string>();
        private ConsoleServerPipe _serverPipe;
        private Process _consoleProcess;
        private bool _disposed = false;
        private Timer? _handleTimer;

        public StreamWriter? Logger
        {
            set => _serverPipe.Logger = value;
            get => _serverPipe.Logger;
        }

        public static bool HasUnwrittenLogs => _savedLogs.Count != 0;
        
        /// <summary>
        /// Static backlog of undelivered messages, shared by all instances; HasUnwrittenLogs
        /// reports whether it has entries.
        /// </summary>
        private static List<string> _savedLogs = new();
        private static event Action? CloseEvent;
        private static event Action? GotHandleEvent;
        /// <summary>
        /// Set true right after the server pipe is started, before any client has connected, and
        /// false on disconnect.
        /// </summary>
        public static bool IsConnected = false;
        
        public ConsoleLogHandler()
        {
            _serverPipe = new ConsoleServerPipe();
            _consoleProcess = CreateConsoleProcess();
        }

        private void RegisterLogEvent()
        {
            ConsoleLogger.LogEvent += WriteLog;
            CloseEvent += OnCloseEvent;
            GotHandleEvent += InitHandles;
            _serverPipe.DisconnectedEvent += OnDisconnect;
        }

        /// <summary>
        /// Runs once per reconnect: it rebinds the console window handle, shows the console and
        /// resends the whole history, then unsubscribes itself. Any exception is swallowed.
        /// </summary>
        private void WriteRestartLog()
        {
            try
            {
                Kernel32Methods.InitConsoleHandle(_consoleProcess.MainWindowHandle);
                ConsolePositionHandler.HideConsole(false);
                foreach (var restartLog in restartList)
                {
                    _serverPipe.WriteMessage(restartLog);
                }
                _serverPipe.ConnectEvent -= WriteRestartLog;
            }
            catch (Exception ex)
            {
                
            }
        }

        private async void OnDisconnect()
        {
            IsConnected = false;
            if (!_disposed)
            {
                // The old pipe must be disposed first, because the server allows one instance per
                // name; StartServerPipe then relaunches the console process through its callback.
                await StopServerPipe();
                StartServerPipe();
                // Subscribed after StartServerPipe, so it runs after the pipe's own OnConnected
                // handler has created the writer it needs.
                _serverPipe.ConnectEvent += WriteRestartLog;
            }
        }

        private void InitHandles()
        {
            _consoleWindowHandle = _consoleProcess.MainWindowHandle;
            Kernel32Methods.InitConsoleHandle(_consoleWindowHandle);
        }

        private void GetHandleTimer()
        {
           // Polls every 10 ms after a 100 ms delay, because a freshly started process can report
           // a zero main window handle.
           _handleTimer = new Timer(GetHandleCallback, null, 100, 10);
        }

        private void GetHandleCallback(object? state)
        {
            // Polling stops once disposed or once the handle exists; only the latter raises
            // GotHandleEvent, which is static and so runs InitHandles for every subscribed
            // instance.
            if (_disposed || _consoleProcess.MainWindowHandle != IntPtr.Zero)
            {
                _handleTimer?.Dispose();
                _handleTimer = null;
                if (!_disposed)
                    GotHandleEvent?.Invoke();
            }
        }

        private async void OnCloseEvent()
        {
            await _serverPipe.StopServerPipe();
            // Keeps OnDisconnect from restarting the pipe and StartClientPipeProcess from
            // relaunching the console.
            _disposed = true;
        }

        private void UnregisterLogEvent()
        {
            ConsoleLogger.LogEvent -= WriteLog;
        }

        private string GetConsolePath()
        {
            return AppDomain.CurrentDomain.BaseDirectory + "\\Solvelia.SSLVPN.EnrollmentBridge.ConsoleLog.exe";
        }
        
        private Process CreateConsoleProcess()
        {
            var filePath = this.GetConsolePath();
            var psi = new ProcessStartInfo()
            {
                FileName = filePath,
                Arguments = _serverPipe.PipeName,
                UseShellExecute = true
            };

            return new Process() { StartInfo = psi };
        }

        private void StartServerPipe()
        {
            _serverPipe.StartServerPipe(StartClientPipeProcess);
            IsConnected = true;
        }

        /// <summary>
        /// Passed to the server pipe as its callback, which runs after the pipe is created and
        /// before it waits, so the client finds a pipe to connect to.
        /// </summary>
        private void StartClientPipeProcess()
        {
            if (!_disposed)
            {
                _consoleProcess?.Start();
                GetHandleTimer();
            }
        }

        private async Task StopServerPipe()
        {
            await _serverPipe.StopServerPipe();
        }

        private Task StopClientPipeProcess()
        {
            _consoleProcess.Close();
            _consoleProcess.Dispose();
            _disposed = true;
            return Task.CompletedTask;
        }

        private Task StopStreamWriter()
        {
            try
            {
                Logger?.Close();
            }
            catch
            {
            }

            Logger?.Dispose();
            Logger = null;



            return Task.CompletedTask;
        }
        

        /// <summary>
        /// The list is swapped first so that messages failing again collect in the new list: with
        /// three saved entries where only the second fails, the backlog ends holding just that one.
        /// </summary>
        private void TryWriteSavedLogs()
        {
            var memoryLogs = _savedLogs;
            _savedLogs = new List<string>();
            foreach (var memoryLog in memoryLogs)
            {
                if (!_serverPipe.WriteMessage(memoryLog))
                    _savedLogs.Add(memoryLog);
            }
        }
        
        private void TryWriteLog(string msg)
        {
            // The backlog is flushed first so the current message stays behind older ones.
            if (_savedLogs.Count > 0)
            {
                TryWriteSavedLogs();
                _serverPipe.WriteMessage(msg);
                return;
            }
                
            if(!_serverPipe.WriteMessage(msg))
                _savedLogs.Add(msg);
        }
        
        public void WriteLog(string msg)
        {
            if (_serverPipe.IsConnected)
            {
                
                TryWriteLog(msg);
            }
            else
                _savedLogs.Add(msg);
            restartList.Add(msg);
        }

        public Task StartConsolePipes()
        {
            StartServerPipe();
            RegisterLogEvent();

            return Task.CompletedTask;
        }

        public async Task StopConsolePipes()
        {
            await StopServerPipe();
            await StopClientPipeProcess();
            await StopStreamWriter();
            UnregisterLogEvent();
        }

        public static void TriggerCloseEvent()
        {
            CloseEvent?.Invoke();
        }
        
        
    }
}
