/*
 * Wraps the client end of a named pipe from the base class in a start, stop and send API with
 * events. Initialize stores the receive callback in the base class and the validation callback
 * here, and Start passes that validation callback on; until Initialize runs it is null. Start
 * creates the pipe, connects, and then begins reading. If any of these steps throws, the error is
 * logged and StartFailed is raised. SendAsync serializes a command with a BinaryWriter into a
 * memory stream and writes the bytes to the pipe. It then zeroes both buffers and disposes the
 * command, whether or not the write succeeded.
 */
using Microsoft.Extensions.Logging;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.DataTransfere.Communication
{
    [SupportedOSPlatform("Windows")]
    internal class AsyncClientPipe : ClientPipeBase, IAsyncClientPipe, IDataTransfere
    {
        public event Action? Connected;
        public event Action? Disconnected;
        public event Action? StartFailed;

        private readonly ILogger _eventLogger;
        /// <summary>
        /// Stays null until Initialize runs; StartClientAsync receives whatever value it holds when
        /// the pipe starts.
        /// </summary>
        private Func<bool>? _validationCallback;

        public AsyncClientPipe(ILoggerFactory loggerFacatory, string pipeName) : base(pipeName)
        {
            _eventLogger = loggerFacatory.CreateLogger<AsyncClientPipe>();
        }

        /// <summary>
        /// Handed to StartClientAsync as the connect notification; logs, then forwards to any
        /// Connected subscribers.
        /// </summary>
        private void ConnectedCallback()
        {
            _eventLogger.LogInformation("Connected to server");

            Connected?.Invoke();
        }

        /// <summary>
        /// Handed to ReadDataAsync as the disconnect notification; logs, then forwards to any
        /// Disconnected subscribers.
        /// </summary>
        private void DisconnectedCallback()
        {
            _eventLogger.LogInformation("Disconnected from server");

            Disconnected?.Invoke();
        }


        private async ValueTask StartClientPipeAsync()
        {
            _eventLogger.LogInformation("Starting '{name}'", nameof(AsyncClientPipe));

            try
            {
                // Each step is awaited before the next, so reading starts only after the connect
                // step returns; an exception from any step skips the remaining ones and lands in
                // the catch.
                await CreatePipeAsync(PipeName);
                await StartClientAsync(ConnectedCallback, _validationCallback);
                await ReadDataAsync(DataReceivedCallbackAsync, DisconnectedCallback);

                _eventLogger.LogInformation("Successfully started '{name}'", nameof(AsyncClientPipe));

            }
            catch (Exception ex)
            {
                _eventLogger.LogError("Failed starting '{pipe}', excpetion: '{ex}'", nameof(AsyncClientPipe), ex.Message);
                // Only the exception message is logged; StartFailed tells subscribers the start
                // did not complete.
                StartFailed?.Invoke();
            }
        }

        /// <summary>
        /// Completes synchronously; Dispose sits in finally so it runs even when Close throws.
        /// </summary>
        private ValueTask CloseClientAsync()
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                _eventLogger.LogWarning("Failed close '{pipe}', excpetion: '{ex}'", nameof(AsyncClientPipe), ex.Message);
            }
            finally
            {
                Dispose();
            }

            return ValueTask.CompletedTask;
        }

        public void Initialize(Func<Commands.DataTranfereCommand, ValueTask> dataReceivedCallback, Func<bool> validationCallback)
        {
            InitializeAsyncDataCallback(dataReceivedCallback);
            _validationCallback = validationCallback;
        }

        public async ValueTask SendAsync(Commands.DataTranfereCommand dataTranfereCommand)
        {
            byte[]? sendingBytes = null;
            MemoryStream? memoryStream = null;

            try
            {
                // leaveOpen keeps the memory stream usable after the writer is disposed, so the
                // finally block can still overwrite it.
                memoryStream = new MemoryStream();
                using (BinaryWriter bw = new BinaryWriter(memoryStream, System.Text.Encoding.UTF8, leaveOpen: true))
                {
                    dataTranfereCommand.Serialize(bw);
                    // ToArray returns a separate copy of the serialized bytes; the copy and the
                    // stream buffer are both wiped in finally.
                    sendingBytes = memoryStream.ToArray();

                    await WriteAsync(sendingBytes);
                }
            }
            catch (Exception ex)
            {
                _eventLogger.LogWarning("Failed send data through '{pipe}', exception: '{ex}'", nameof(AsyncClientPipe), ex.Message);
                // A failed send also raises StartFailed, so subscribers see start and send
                // failures through the same event.
                StartFailed?.Invoke();
            }
            finally
            {
                // Zeroes as many stream bytes as were copied out (0 if serialization threw before
                // ToArray), then the array, then disposes the command, on success and failure
                // alike.
                Utilities.DataWiper.ClearMemoryStream(ref memoryStream!, sendingBytes?.Length ?? 0);
                Utilities.DataWiper.ClearNullableByteArray(ref sendingBytes);
                dataTranfereCommand?.Dispose();
            }
        }

        /// <summary>
        /// async void: callers cannot await the start; its outcome is reported only through the
        /// events, since StartClientPipeAsync catches its own exceptions.
        /// </summary>
        public async void Start()
        {
            await StartClientPipeAsync();
        }

        /// <summary>
        /// async void as well; because CloseClientAsync completes synchronously, Close and Dispose
        /// have already run when this returns.
        /// </summary>
        public async void Stop()
        {
            await CloseClientAsync();
        }
    };
};
