/*
 * Client end of a local Windows named pipe that exchanges whole messages. A derived class builds
 * the stream with CreatePipe or CreatePipeAsync, then connects with StartClient or
 * StartClientAsync, which switch to message mode and run an optional validation check. Reads go
 * through one shared 2048-byte buffer and one shared list until the pipe reports a complete
 * message, either in an async loop that feeds a callback or in a blocking call that returns one
 * message. Every write is flushed, and Close and Dispose share a lock over the stream.
 */
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.DataTransfere.Communication;

[SupportedOSPlatform("Windows")]
internal abstract class ClientPipeBase : PipeBase
{
    private NamedPipeClientStream? _namedPipeClientStream;

    /// <summary>
    /// The buffer and the message accumulator are shared by the async loop and the blocking read,
    /// so only one read path may run at a time.
    /// </summary>
    private byte[] _buffer = new byte[2048];
    private List<byte> _data = [];

    private readonly object _lock = new();
    /// <summary>
    /// Set while Close runs, so a second Close arriving in that window throws instead of waiting on
    /// the lock.
    /// </summary>
    private bool _isClosing;

    public event Action? Disconnected;

    public string PipeName { get; }
    public NamedPipeClientStream? PipeStream => _namedPipeClientStream;
    public bool IsConnected => _namedPipeClientStream?.IsConnected ?? false;



    public ClientPipeBase(string pipeName) : base()
    {
        PipeName = pipeName;
    }

    /// <summary>
    /// Loops until disconnect or a zero-byte read. A message larger than the buffer spans several
    /// reads: 5000 bytes arrive as 2048, 2048 and 904. Only after the third read does
    /// IsMessageComplete turn true, and the callback then gets all 5000 bytes. The copy and the
    /// list go to DataWiper after the callback finishes.
    /// </summary>
    private async ValueTask ReadDataFromPipeAsync(NamedPipeClientStream pipeStream, Func<byte[], ValueTask> dataReceivedCallback)
    {
        while (pipeStream.IsConnected)
        {
            int bytesRead = await pipeStream.ReadAsync(_buffer);

            if (bytesRead <= 0)
                break;

            AppendBytesToList(ref _data, ref _buffer, bytesRead);

            if (pipeStream.IsMessageComplete)
            {
                byte[] dataArray = _data.ToArray();
                await dataReceivedCallback(dataArray);

                DataWiper.ClearByteArray(ref dataArray);
                DataWiper.ClearByteList(ref _data);
            }
        }
    }

    /// <summary>
    /// The disconnected callback runs only when the loop ends by disconnect or a zero-byte read,
    /// not when a read throws.
    /// </summary>
    protected async ValueTask ReadDataAsync(Func<byte[], ValueTask> dataReceiveCallback, Action? disconnectedCallback)
    {
        if (_namedPipeClientStream == null)
            throw new Exceptions.PipeInvalidOperationException(1003, "ReadDataAsync", "Pipe is not initialized.");
        
        await ReadDataFromPipeAsync(_namedPipeClientStream, dataReceiveCallback);

        disconnectedCallback?.Invoke();
    }

    /// <summary>
    /// Blocks until one full message is assembled. The list goes to DataWiper in finally, after
    /// ToArray has produced the result. Returns an empty array if the pipe disconnects or yields
    /// zero bytes first.
    /// </summary>
    private byte[] ReadDataFromPipe()
    {
        if (_namedPipeClientStream == null)
            throw new Exceptions.PipeInvalidOperationException(1003, "ReadData", "Pipe is not initialized.");

        while (_namedPipeClientStream.IsConnected)
        {
            int bytesRead = _namedPipeClientStream.Read(_buffer);

            if (bytesRead <= 0)
                break;

            AppendBytesToList(ref _data, ref _buffer, bytesRead);

            if (_namedPipeClientStream.IsMessageComplete)
            {
                try
                {
                    _namedPipeClientStream.Flush();

                    byte[] dataArray = _data.ToArray();
                    return dataArray;
                }
                finally
                {
                    DataWiper.ClearByteList(ref _data);
                }
            }
        }

        return [];
    }

    /// <summary>
    /// An empty array makes the first ReadInt32 throw EndOfStreamException, which propagates after
    /// the stream and bytes go to DataWiper.
    /// </summary>
    protected DataTranfereCommand ReadData()
    {
        MemoryStream? memoryStream = null;

        byte[] receivedBytes = ReadDataFromPipe();

        try
        {
            memoryStream = new MemoryStream(receivedBytes);

            using BinaryReader binaryReader = new(memoryStream, Encoding.UTF8, true);

            return DataTranfereCommand.Deserialize(binaryReader);
        }
        catch (Exception)
        {
            throw;
        }
        finally
        {
            DataWiper.ClearMemoryStream(ref memoryStream, receivedBytes.Length);
            DataWiper.ClearByteArray(ref receivedBytes);
        }
    }

    /// <summary>
    /// The caller's array goes to DataWiper even if the write throws, so callers must not reuse it.
    /// </summary>
    protected async ValueTask WriteAsync(byte[] sendingBytes)
    {
        if (_namedPipeClientStream == null)
            throw new Exceptions.PipeInvalidOperationException(1003, "WriteAsync", "Pipe is not initialized.");

        try
        {
            await _namedPipeClientStream.WriteAsync(sendingBytes);
            _namedPipeClientStream.Flush();
        }
        finally
        {
            DataWiper.ClearByteArray(ref sendingBytes);
        }
    }

    /// <summary>
    /// On IOException this raises Disconnected, blocks for one second and retries with the same
    /// bytes, because the catch runs before finally. Writes are tried at attempts 0, 1 and 2; the
    /// call at attempt 3 throws PipeInvalidOperationException.
    /// </summary>
    protected void WriteData(byte[] sendingBytes, int attempt = 0)
    {

        if (_namedPipeClientStream == null || attempt == 3)
        {
            throw new Exceptions.PipeInvalidOperationException(1003, "WriteData", "Pipe is not initialized.");
        }

        try
        {
            _namedPipeClientStream.Write(sendingBytes, 0, sendingBytes.Length);
            _namedPipeClientStream.Flush();
        }
        catch (IOException)
        {
            Disconnected?.Invoke();
            Task.Delay(1000).Wait();

            WriteData(sendingBytes, attempt + 1);
        }
        finally
        {
            DataWiper.ClearByteArray(ref sendingBytes);
        }
    }

    /// <summary>
    /// Only constructs the stream for the local machine; nothing connects until StartClient or
    /// StartClientAsync runs.
    /// </summary>
    protected ValueTask CreatePipeAsync(string name)
    {
        _namedPipeClientStream = new NamedPipeClientStream(".", name, PipeDirection.InOut, PipeOptions.Asynchronous);

        return ValueTask.CompletedTask;
    }

    protected void CreatePipe(string name)
    {
        _namedPipeClientStream = new NamedPipeClientStream(".", name, PipeDirection.InOut, PipeOptions.Asynchronous);
    }

    /// <summary>
    /// Waits up to 3 seconds for the server. The validation check runs after connecting, and a
    /// false result throws PipeSecurityException before connectedCallback.
    /// </summary>
    protected async Task StartClientAsync(Action? connectedCallback, Func<bool>? validationCallback)
    {
        if (_namedPipeClientStream == null)
            throw new Exceptions.PipeInvalidOperationException(1003, "StartClientAsync", "Call 'CreatePipeAsync' first.");

        await _namedPipeClientStream.ConnectAsync(3000);

        _namedPipeClientStream.ReadMode = PipeTransmissionMode.Message;

        if (validationCallback != null)
        {
            if (!validationCallback())
                throw new Exceptions.PipeSecurityException(1004);
        }

        connectedCallback?.Invoke();
    }

    protected void StartClient(Action? connectedCallback, Func<bool>? validationCallback)
    {
        if (_namedPipeClientStream == null)
            throw new Exceptions.PipeInvalidOperationException(1003, "StartClient", "Call 'CreatePipeAsync' first.");

        // Same sequence as StartClientAsync, but it blocks and allows 5 seconds.
        _namedPipeClientStream.Connect(5000);

        _namedPipeClientStream.ReadMode = PipeTransmissionMode.Message;

        if (validationCallback != null &&
           !validationCallback())
            throw new Exceptions.PipeSecurityException(1004);

        connectedCallback?.Invoke();
    }

    protected void Close()
    {
        if (_isClosing)
            throw new Exceptions.PipeInvalidOperationException(1001, "Close", "Client pipe is already closing");

        _isClosing = true;

        lock (_lock)
        {
            _namedPipeClientStream?.Close();
        }

        _isClosing = false;
    }

    /// <summary>
    /// Nulls the field, so later reads and writes throw PipeInvalidOperationException until
    /// CreatePipe runs again.
    /// </summary>
    protected void Dispose()
    {
        lock (_lock)
        {
            _namedPipeClientStream?.Dispose();
            _namedPipeClientStream = null;
        }
    }
}
