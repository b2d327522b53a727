/*
 * Owns one asynchronous NamedPipeClientStream and moves DataTransferCommand objects over it in
 * message mode. After CreateClient and Start connect the pipe, StartReceivingMessages begins a
 * BeginRead/EndRead loop that gathers each message's chunks, deserialises it with a BinaryReader,
 * raises DataReceivedEvent and issues the next read. SendAsync serialises a command with a
 * BinaryWriter and writes it in one call. Buffers and memory streams are wiped with DataWiper
 * after use, and a failed connect, read or deserialisation goes through OnError, which raises
 * DisconnectedEvent and then calls Stop.
 */
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.EventArguments;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Models;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Pipe
{
    using System;
    using System.IO;
    using System.IO.Pipes;
    using System.Runtime.Versioning;
    using System.Text;

    [SupportedOSPlatform("Windows")]
    public class AsyncPipeCreator
    {
        protected NamedPipeClientStream? _pipe;

        private readonly object _lock = new object();
        public event EventHandler<EventArgs>? ConnectedEvent;
        public event EventHandler<EventArgs>? DisconnectedEvent;
        public event EventHandler<AsyncPipeDataReceivedEventArgs>? DataReceivedEvent;

        private const int _bufferSize = 2048;
        /// <summary>
        /// Static, so one read buffer is shared by every instance; it is also passed as the async
        /// state so EndReadResult gets the same array back.
        /// </summary>
        private static readonly byte[] _buffer = new byte[_bufferSize];

        /// <summary>
        /// Holds the chunks of the message being read; null between messages.
        /// </summary>
        private MemoryStream? _messageStream;

        public NamedPipeClientStream? Pipe
        {
            get { return _pipe; }
        }
        
        protected void OnConnected()
        {
            this.ConnectedEvent?.Invoke(this, new EventArgs());
        }
        
        protected void OnDisconnected()
        {
            this.DisconnectedEvent?.Invoke(this, new EventArgs());
        }
        
        protected void OnDataReceived(DataTransferCommand? data)
        {
            // Null means the message could not be deserialised, and it is handled like a broken
            // connection.
            if (data == null)
            {
                OnError();
                return;
            }
            
            this.DataReceivedEvent?.Invoke(this, new AsyncPipeDataReceivedEventArgs(data));
        }

        private void OnError()
        {
            lock (_lock)
            {
                // Listeners hear of the disconnect before the pipe is disposed.
                OnDisconnected();
                Stop();
            }
        }

        /// <summary>
        /// Completion of one async read. Chunks of up to 2048 bytes are collected until the message
        /// is complete, then deserialised and wiped.
        /// </summary>
        private void EndReadResult(IAsyncResult result)
        {
            try
            {
                if (result.AsyncState == null)
                {
                    OnError();
                    return;
                }
                
                // We are sure that result.AsyncState is byte[]
                var asyncMemoryBuffer = (byte[])result.AsyncState;
                var bytesRead = _pipe?.EndRead(result) ?? 0;
                // Zero bytes means the server end closed; a missing pipe also counts as zero.
                if (bytesRead == 0)
                {
                    OnError();
                    return;
                }

                var messageStream = _messageStream ??= new MemoryStream();
                messageStream.Write(asyncMemoryBuffer, 0, bytesRead);

                // Message mode: if the message exceeds the buffer, the next chunk is read and
                // appended before anything is deserialised.
                if (_pipe != null && !_pipe.IsMessageComplete)
                {
                    // Example: a 5000-byte message arrives as reads of 2048, 2048 and 904 bytes;
                    // the first two find the message incomplete and loop here, and the third falls
                    // through with all 5000 bytes in the stream.
                    DataWiper.ClearByteArray(ref asyncMemoryBuffer);
                    BeginRead();
                    return;
                }

                // Stays null if Deserialize throws, which OnDataReceived then treats as an error.
                DataTransferCommand? receivedData = null;
                MemoryStream? arrayReadingStream = null;
                // The length is kept for the wipe below, and the field is cleared so the next
                // message starts in a fresh stream.
                var messageLength = (int)messageStream.Length;
                _messageStream = null;
                try {
                    arrayReadingStream = messageStream;
                    arrayReadingStream.Position = 0;
                    // leaveOpen is true so disposing the reader leaves the stream intact for the
                    // wipe in finally.
                    using (var binaryReader = new BinaryReader(arrayReadingStream, System.Text.Encoding.UTF8, true))
                    {
                        receivedData = DataTransferCommand.Deserialize(binaryReader);
                    }
                } catch (Exception) {
                }
                finally
                {
                    // Runs whether or not deserialisation succeeded, so no message bytes stay in
                    // the stream or buffer.
                    DataWiper.ClearMemoryStream(ref arrayReadingStream, messageLength);
                    DataWiper.ClearByteArray(ref asyncMemoryBuffer);
                }
                
                OnDataReceived(receivedData);
                // The next read is issued only after the handlers return, still inside this
                // completion callback.
                BeginRead();
            }
            catch (Exception)
            {
                ConsoleLogger.LogError("While reading async pipe data an exception occured");
                OnError();
            }
        }

        private void BeginRead()
        {
            try
            {
                _pipe?.BeginRead(_buffer, 0, _bufferSize, EndReadResult, _buffer);
            }
            catch (Exception ex)
            {
                ConsoleLogger.LogError("Error occured while reading");
                OnError();
            }
        }

        internal bool CreateClient(string pipeServer, string pipeName)
        {
            try
            {
                // Only constructs the stream; PipeOptions.Asynchronous enables the asynchronous
                // BeginRead and ConnectAsync used later.
                this._pipe = new NamedPipeClientStream(pipeServer, pipeName, PipeDirection.InOut,
                    PipeOptions.Asynchronous);
                return true;
            }
            catch (Exception ex)
            {
                ConsoleLogger.LogErrorAndCloseApplication("Could not create client pipe", 1);
                return false;
            }
        }

        public async ValueTask SendAsync(DataTransferCommand dataTransfereCommand)
        {
            byte[]? sendingBytes = null;
            MemoryStream? memoryStream = null;
            try
            {
                memoryStream = new MemoryStream();
                using (var binaryWriter = new BinaryWriter(memoryStream, System.Text.Encoding.UTF8, true))
                {
                    dataTransfereCommand.Serialize(binaryWriter);
                    // ToArray copies the bytes, so both the stream and this copy are wiped in
                    // finally.
                    sendingBytes = memoryStream.ToArray();
                    await WriteAsync(sendingBytes);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged here and not rethrown to the caller.
                ConsoleLogger.LogError("An error occured during serializing the enrollment command");
            }
            finally
            {
                DataWiper.ClearMemoryStream(ref memoryStream, sendingBytes?.Length ?? 0);
                if (sendingBytes != null)
                {
                    DataWiper.ClearByteArray(ref sendingBytes);
                }
                // The command is disposed on every path, including failures.
                dataTransfereCommand.Dispose();
            }
        }

        protected async ValueTask WriteAsync(byte[] sendingBytes)
        {
            if (this._pipe == null)
            {
                // Without a pipe the application is closed instead of sending.
                ConsoleLogger.LogErrorAndCloseApplication("There is no more pipe to send the command through. Please consider to restart the application", 1);
                return;
            }
            try
            {
                await this._pipe.WriteAsync(sendingBytes);
                await this._pipe.FlushAsync();
            }
            finally
            {
                DataWiper.ClearByteArray(ref sendingBytes);
            }
        }

        public async void Start(int time)
        {
            try
            {
                if (_pipe == null)
                    return;
                await _pipe.ConnectAsync(time);
                // Message read mode can only be set once connected, and it makes IsMessageComplete
                // meaningful in EndReadResult.
                _pipe.ReadMode = PipeTransmissionMode.Message;
                this.OnConnected();
            }
            catch (Exception ex)
            {
                ConsoleLogger.LogWarning("Couldn't establish connection to VPN-Service-Pipe, retrying to establish connection");
                // A timeout or refused connect raises DisconnectedEvent through OnError, which
                // AsyncPipeClient answers with a reconnect.
                OnError();
            }
        }

        public void StartReceivingMessages()
        {
            this.BeginRead();
        }

        public void Stop()
        {
            try
            {
                _pipe?.Dispose();
                _pipe?.Close();
                _pipe = null;
                if (_messageStream != null)
                {
                    // A half-read message is wiped instead of being left in memory.
                    DataWiper.ClearMemoryStream(ref _messageStream, (int)_messageStream.Length);
                    _messageStream = null;
                }
            }
            catch (Exception ex)
            {
                ConsoleLogger.LogErrorAndCloseApplication("An error occured while closing pipe", 1);
            }
        }
    }
}
