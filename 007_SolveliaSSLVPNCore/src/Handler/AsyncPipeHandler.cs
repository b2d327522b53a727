/*
 * Connects this client to its service over an asynchronous named pipe, keeps the connection alive
 * and routes traffic both ways. Start hands the pipe a receive callback (plus a server check in
 * publish mode), attaches the pipe's Connected, Disconnected and StartFailed handlers, and starts
 * it. A disconnect restarts the pipe at once, while a failed start schedules a one-second retry
 * from a limited budget. Incoming JSON messages become pipe commands for a dispatcher-bound job
 * queue, and raw messages are decoded and run through the command mapper. Both send methods drop
 * their request while no connection has been reported.
 */
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Core.Commands;
using Solvelia.SSLVPN.Core.Local;
using Solvelia.SSLVPN.Core.Utilities;
using Solvelia.SSLVPN.DataTransfere.Communication;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DataTransfere.Enumerations;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Models.Diagnosis;
using Solvelia.SSLVPN.Utilities;
using Solvelia.SSLVPN.Verification;
using System.Security;
using System.Text;
using System.Windows;
using System.Windows.Threading;

namespace Solvelia.SSLVPN.Core.Handler
{
    /// <summary>
    /// Handles asynchronous communication operations for a SSL-VPN client, including pipe connections, data transfer, and
    /// error handling.
    /// </summary>
    /// <remarks>The AsyncPipeHandler class is an implementation of standardized IPC, wrapping named pipes and providing
    /// methods for establishing connections, sending commands, and managing the lifecycle of client-server
    /// communications. It is designed for scenarios where asynchronous message passing is required, such as inter-process
    /// communication over named pipes.</remarks>
    internal class AsyncPipeHandler(IClientLogger logger, IAsyncClientPipe asyncClientPipe, ICommandMapper commandMapper) : IAsyncPipeHandler
    {
        private readonly IClientLogger _logger = logger;
        private readonly IAsyncClientPipe _asyncClientPipe = asyncClientPipe;
        private readonly ICommandMapper _commandMapper = commandMapper;
        private const int MAX_RECONNECT_TRIES = 15;
        /// <summary>
        /// Remaining automatic retries after failed starts; it is reset to 15 on every successful
        /// connection and lowered by one for each failure that schedules a retry.
        /// </summary>
        private int _reconnectTries = MAX_RECONNECT_TRIES;
        /// <summary>
        /// Pending one-shot retry timer, or null when no retry is scheduled; StopTimer is the only
        /// place that stops and clears it.
        /// </summary>
        private DispatcherTimer? _dispatcherTimer = null;
        private bool _isRestarting = false;
        /// <summary>
        /// Set on each Connected notification and cleared on Disconnected or StartFailed; the two
        /// send methods log a warning and return while it is false.
        /// </summary>
        private bool _isVeryfied = false;

        /// <summary>
        /// Application.Current must exist when the handler is built, because the dispatcher is read
        /// during field initialization.
        /// </summary>
        private readonly JobQueue _jobQueue = new JobQueue(commandMapper, Application.Current.Dispatcher);

        #region Events
        public event EventHandler<EventArgs>? ConnectedEvent;
        public event EventHandler<EventArgs>? DisconnectedEvent;
        public event EventHandler<EventArgs>? ReconnectFailedEvent;
        #endregion

        #region Properties
        public bool IsConnected => _asyncClientPipe.IsConnected;
        #endregion

        #region Event-Registration
        private void RegisterEvents()
        {
            _asyncClientPipe.Connected += OnAsyncClientPipeConnected;
            _asyncClientPipe.Disconnected += OnAsyncClientPipeDisconnected;
            _asyncClientPipe.StartFailed += OnAsyncClientPipeStartFailed;
        }

        private void UnregisterEvents()
        {
            _asyncClientPipe.Connected -= OnAsyncClientPipeConnected;
            _asyncClientPipe.Disconnected -= OnAsyncClientPipeDisconnected;
            _asyncClientPipe.StartFailed -= OnAsyncClientPipeStartFailed;
        }
        #endregion

        #region Event-Handling
        private void OnAsyncClientPipeConnected()
        {
            _isVeryfied = true;
            // A successful connection restores the full retry budget and cancels any scheduled
            // retry, so no restart follows a good connect.
            _reconnectTries = MAX_RECONNECT_TRIES;
            StopTimer();

            ConnectedEvent?.Invoke(this, EventArgs.Empty);
        }

        private async void OnAsyncClientPipeDisconnected()
        {
            _isVeryfied = false;
            DisconnectedEvent?.Invoke(this, EventArgs.Empty);
            await RestartPipe();
        }

        private void OnAsyncClientPipeStartFailed()
        {
            _isVeryfied = false;

            // With the budget at 15, the first fifteen failures each schedule a retry and leave
            // the counter at 0. The sixteenth failure raises ReconnectFailedEvent and schedules
            // nothing more.
            if (_reconnectTries == 0)
            {
                _logger.LogError("Maximum reconnect attempts reached", string.Empty);
                ReconnectFailedEvent?.Invoke(this, EventArgs.Empty);
                return;
            }

            _reconnectTries--;
            StopTimer();

            // This constructor starts the timer immediately, and the first tick comes after one
            // second at ContextIdle priority. RestartPipe stops and clears the timer, so each
            // timer causes a single restart.
            _dispatcherTimer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.ContextIdle, TimerCallback, Application.Current.Dispatcher);
        }
        #endregion

        #region Reconnect-Handling
        private async void TimerCallback(object? sender, EventArgs e)
        {
            await RestartPipe();
        }

        /// <summary>
        /// Restarts the underlying communication pipe by stopping and restarting the asynchronous client pipe.
        /// </summary>
        /// <returns>A task that represents the asynchronous restart operation.</returns>
        public ValueTask RestartPipe()
        {
            // Blocks re-entry while Stop or Start is running, for example a Disconnected
            // notification raised during Stop that would call RestartPipe again.
            if (_isRestarting)
            {
                return ValueTask.CompletedTask;
            }

            _isRestarting = true;
            StopTimer();

            _asyncClientPipe.Stop();
            _asyncClientPipe.Start();

            // Nothing here is awaited, so the flag is already cleared when the completed ValueTask
            // is returned.
            _isRestarting = false;
            return ValueTask.CompletedTask;
        }

        private void StopTimer()
        {
            if (_dispatcherTimer != null)
            {
                _dispatcherTimer.Stop();
                _dispatcherTimer = null;
            }
        }
        #endregion

        #region Pipe-Data-Handling
        private void ProcessPipeCommand(PipeCommand pipeCommand)
        {
            if (pipeCommand == null)
            {
                // The exception is caught and logged by DataReceivedCallback, like every failure
                // on the receive path.
                throw new InvalidOperationException("ProcessPipeCommand");
            }

            _jobQueue.Enqueue(pipeCommand);
        }

        private async Task ExceuteDataCommand(DataTranfereCommand dataTranfereCommand, DataCommandBase dataCommand)
        {
            // An unknown command id and a command that refuses CanExecute both throw, so an
            // unmapped or unauthorized command is never executed; DataReceivedCallback logs the
            // exception message.
            IDataCommand? instance = _commandMapper.CreateDataCommand(dataCommand.Command);
            if (instance == default)
            {
                throw new ArgumentNullException($"Couldn't find command: {dataCommand.Command}");
            }

            if (!instance.CanExecute())
            {
                throw new SecurityException($"Insuffient rights for command: {dataCommand.Command}");
            }

            await instance.Execute(dataTranfereCommand);
        }

        private async ValueTask ProcessDataCommand(DataTranfereCommand dataTransfereCommand)
        {
            if (dataTransfereCommand?.Data == null)
            {
                throw new InvalidOperationException("ProcessDataCommand");
            }

            // The payload's header is decoded first to pick the command, and the whole transfer
            // object is then passed to the mapped command's Execute.
            DataCommandBase dataCommand = DataCommandFactory.DeserializeBaseCommand(dataTransfereCommand.Data);
            await ExceuteDataCommand(dataTransfereCommand, dataCommand);
        }

        private async ValueTask DataReceivedCallback(DataTranfereCommand? dataTranfereCommand)
        {
            // A missing transfer or payload is logged as critical and disposed without raising an
            // exception.
            if (dataTranfereCommand?.Data == null)
            {
                _logger.LogCritical("FAILED COMMAND");
                dataTranfereCommand?.Dispose();
                return;
            }

            PipeCommand? pipeCommand = null;

            try
            {
                // JSON payloads carry a PipeCommand for the job queue, and every other data type
                // is treated as a binary data command.
                if (dataTranfereCommand.DataTypes == DataTypes.JsonData)
                {
                    pipeCommand = ReceiveHandler.Handle<PipeCommand>(dataTranfereCommand.Data);
                    ProcessPipeCommand(pipeCommand);
                    pipeCommand = null;
                    return;
                }

                await ProcessDataCommand(dataTranfereCommand);
            }
            catch (Exception ex)
            {
                await _logger.LogError($"Failed processing async pipe command (core), exception: '{ex.Message}'", string.Empty);
            }
            finally
            {
                // The transfer object is disposed on every path; a queued pipe command is left
                // to the queue.
                dataTranfereCommand?.Dispose();
                pipeCommand?.Dispose();
            }
        }
        #endregion

        #region Verification
        /// <summary>
        /// Used as the pipe's server check only when Start runs in publish mode; any exception
        /// during verification counts as a failed check.
        /// </summary>
        private bool VerifyServerProcess()
        {
            try
            {
                IVerification verification = VerificationFactory.CreateVerification(_logger);
                return verification.VerifyElevatedProcess(_asyncClientPipe.PipeStream);
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed validate service, exception: '{ex.Message}", string.Empty);
                return false;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Starts the asynchronous client pipe and begins processing incoming data transfer requests.
        /// </summary>
        /// <param name="isPublish">A value indicating whether the server process is verified when connecting.</param>
        public void Start(bool isPublish)
        {
            // Outside publish mode the pipe receives no verification delegate, so the server
            // process is not checked.
            if (isPublish)
            {
                _asyncClientPipe.Initialize(DataReceivedCallback, VerifyServerProcess);
            }
            else
            {
                _asyncClientPipe.Initialize(DataReceivedCallback, null);
            }
            // Each Start attaches the handlers again, so Start should be paired with Stop to avoid
            // running every handler twice.
            RegisterEvents();
            _asyncClientPipe.Start();
        }

        /// <summary>
        /// Stops the pipe communication and releases any associated resources.
        /// </summary>
        public void Stop()
        {
            // Handlers are detached before the pipe stops, so a disconnect raised during shutdown
            // would not trigger an automatic restart.
            UnregisterEvents();
            StopTimer();
            _asyncClientPipe.Stop();
        }

        public async Task SendDataCommand<T>(CommandTypes commandType, PayloadTypes payloadType, T payloadData) where T : IBinarySerializable, IDisposable, new()
        {
            if (!_isVeryfied)
            {
                await _logger.LogWarning("Failed send data, service is not connected/veryfied", string.Empty);
                return;
            }

            // The payload is serialized to binary together with its command and payload type and
            // sent as raw data.
            byte[] data = DataCommandFactory.CreateSendCommand(commandType, payloadType, payloadData);
            DataTranfereCommand dataTranfereCommand = new DataTranfereCommand
            {
                DataTypes = DataTypes.RawData,
                Data = data
            };
            await _asyncClientPipe.SendAsync(dataTranfereCommand);
            // The serialized buffer is wiped only after SendAsync has finished with it.
            DataWiper.ClearNullableByteArray(ref data);
        }

        public async Task SendPipeCommand(CommandTypes commandType, PayloadTypes payloadType, object payloadData)
        {
            if (!_isVeryfied)
            {
                await _logger.LogWarning("Failed send data, service is not connected/veryfied", string.Empty);
                return;
            }

            // The command is serialized with Newtonsoft.Json, and its UTF-8 bytes are sent as a
            // JSON message.
            PipeCommand pipeCommand = new PipeCommand(commandType, payloadType, payloadData);
            DataTranfereCommand dataTranfereCommand = new DataTranfereCommand
            {
                DataTypes = DataTypes.JsonData,
                Data = Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(pipeCommand))
            };

            await _asyncClientPipe.SendAsync(dataTranfereCommand);
        }
        #endregion
    }
}
