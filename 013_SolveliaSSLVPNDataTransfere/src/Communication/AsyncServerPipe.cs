/*
 * Wraps the server end of a named pipe with the same start, stop and send shape as the client. The
 * same class also serves as the enrollment pipe through its enrollment interface. InitializeAsync
 * hands the receive callback to the base class and keeps a client validation callback for Start.
 * Start loads rules, creates the pipe, waits for a client via StartServerAsync and begins reading,
 * raising StartFailed if any step throws. SendAsync returns early with a warning when no client is
 * connected. Otherwise it serializes the command with a BinaryWriter, writes it, then wipes the
 * buffers and disposes the command.
 */
using Microsoft.Extensions.Logging;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.DataTransfere.Communication
{
    [SupportedOSPlatform("Windows")]
    internal class AsyncServerPipe : ServerPipeBase, IAsyncServerPipe, IDataTransfere, IEnrollmentServicePipe
    {
        public event Action? ClientConnected;
        public event Action? ClientDisconnected;
        public event Action? StartFailed;

        private readonly ILogger _logger;
        /// <summary>
        /// Null until InitializeAsync runs; StartServerAsync receives whatever value it holds at
        /// start.
        /// </summary>
        private Func<bool>? _clientValidationCallback;

        public AsyncServerPipe(ILoggerFactory loggerFacatory, string pipeName) : base(pipeName)
        {
            // Logs under a fixed category name rather than the class type, so entries from every
            // server pipe instance share that category.
            _logger = loggerFacatory.CreateLogger("[DataTranfere]");
        }

        /// <summary>
        /// Handed to StartServerAsync; logs and then raises ClientConnected.
        /// </summary>
        private void ConnectedCallback()
        {
            _logger.LogInformation(InformationEventId, "Client connected to {pipe}'", nameof(AsyncServerPipe));
            ClientConnected?.Invoke();
        }

        /// <summary>
        /// Handed to ReadDataAsync; logs and then raises ClientDisconnected.
        /// </summary>
        private void DisconnectedCallback()
        {
            _logger.LogInformation(InformationEventId, "Client disconnected form '{pipe}'", nameof(AsyncServerPipe));
            ClientDisconnected?.Invoke();
        }

        private async ValueTask StartServerPipeAsync()
        {
            _logger.LogInformation(InformationEventId, "Starting '{name}'", nameof(AsyncServerPipe));

            try
            {
                // Rules are initialized before the pipe is created, and each await finishes before
                // the next begins; an exception anywhere skips the rest.
                await InitializeRulesAsync();
                await CreatePipeAsync(PipeName);
                await StartServerAsync(ConnectedCallback, _clientValidationCallback);
                await ReadDataAsync(DataReceivedCallbackAsync, DisconnectedCallback);

                _logger.LogInformation(InformationEventId, "Successfully started '{name}'", nameof(AsyncServerPipe));

            }
            catch (Exception ex)
            {
                // Logged at warning level with the error event id, then StartFailed notifies
                // subscribers.
                _logger.LogWarning(ErrorEventId, "Failed starting '{pipe}', excpetion: '{ex}'", nameof(AsyncServerPipe), ex.Message);
                StartFailed?.Invoke();
            }
        }

        private ValueTask CloseServerAsync()
        {
            try
            {
                // Disconnect runs before Close; if either throws, the rest of the try is skipped
                // but Dispose in finally still runs.
                Disconnect();
                Close();
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ErrorEventId, "Failed close '{pipe}', excpetion: '{ex}'", nameof(AsyncServerPipe), ex.Message);
            }
            finally
            {
                Dispose();
            }

            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Finishes synchronously and returns an already completed ValueTask.
        /// </summary>
        public ValueTask InitializeAsync(Func<Commands.DataTranfereCommand, ValueTask> dataReceivedCallback, Func<bool> clientValidationCallback)
        {
            InitializeAsyncDataCallback(dataReceivedCallback);
            _clientValidationCallback = clientValidationCallback;
            return ValueTask.CompletedTask;
        }

        public async ValueTask SendAsync(Commands.DataTranfereCommand dataTransfereCommand)
        {
            // Without a connected client nothing is serialized or written; the method only logs
            // and returns.
            if (!IsConnected)
            {
                _logger.LogWarning(WarningEventId, "Failed send data through '{pipe}', client is not connected", nameof(AsyncServerPipe));
                return;
            }

            byte[]? sendingBytes = null;
            MemoryStream? memoryStream = null;

            try
            {
                memoryStream = new MemoryStream();
                // leaveOpen keeps the memory stream open after the writer is disposed, so the
                // finally block can still overwrite it.
                using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream, System.Text.Encoding.UTF8, leaveOpen: true))
                {
                    dataTransfereCommand.Serialize(binaryWriter);
                    sendingBytes = memoryStream.ToArray();
                    await WriteAsync(sendingBytes);
                }
            }
            catch (Exception ex)
            {
                // Unlike the client pipe, a failed send here only logs; StartFailed is not raised.
                _logger.LogWarning(WarningEventId, "Failed send data through '{pipe}', exception: '{ex}'", nameof(AsyncServerPipe), ex.Message);
            }
            finally
            {
                // Zeroes the copied length of the stream (0 if ToArray never ran), then the array,
                // then disposes the command.
                Utilities.DataWiper.ClearMemoryStream(ref memoryStream!, sendingBytes?.Length ?? 0);
                Utilities.DataWiper.ClearNullableByteArray(ref sendingBytes);
                dataTransfereCommand.Dispose();
            }
        }

        /// <summary>
        /// async void: callers cannot await the start and learn its outcome only from the events.
        /// </summary>
        public async void Start()
        {
            await StartServerPipeAsync();
        }

        /// <summary>
        /// async void; CloseServerAsync completes synchronously, so Disconnect, Close and Dispose
        /// have run when this returns.
        /// </summary>
        public async void Stop()
        {
            await CloseServerAsync();
        }
    };
};
