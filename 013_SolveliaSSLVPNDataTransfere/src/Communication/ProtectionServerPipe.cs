/*
 * Server end that accepts one client per Start and passes each received command to a synchronous
 * handler set by Initialize. Start runs, without its caller waiting, this sequence: add access
 * rules, create the pipe, wait for and validate a client, then read until the client leaves. The
 * "Successfully started" log therefore appears only after that disconnect. Any exception in the
 * sequence is logged and raises StartFailed. Send writes one command while a client is connected,
 * and Stop disconnects, closes and always disposes the stream.
 */
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using System;
using System.IO;
using System.IO.Pipes;
using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.DataTransfere.Communication;

[SupportedOSPlatform("Windows")]
internal class ProtectionServerPipe : ServerPipeBase, IProtectionServerPipe
{
    private readonly ILogger _eventLogger;

    private Action<DataTranfereCommand>? _dataReceiveCallback;
    private Func<bool>? _clientValidationCallback;

    public event Action? ClientConnected;
    public event Action? ClientDisconnected;
    public event Action? StartFailed;

    public ProtectionServerPipe(ILoggerFactory loggerFacatory, string pipeName) : base(pipeName)
    {
        // The logger category is a fixed string rather than the class name.
        _eventLogger = loggerFacatory.CreateLogger("[DataTranfere]");
    }

    private void ConnectedCallback()
    {
        _eventLogger.LogInformation(InformationEventId, "Client connected to {pipe}'", nameof(ProtectionServerPipe));

        ClientConnected?.Invoke();
    }

    private void DisconnectedCallback()
    {
        _eventLogger.LogInformation(InformationEventId, "Client disconnected form '{pipe}'", nameof(ProtectionServerPipe));
        ClientDisconnected?.Invoke();
    }

    /// <summary>
    /// Errors from decoding or from the handler are logged as warnings and swallowed, so one bad
    /// message does not end the read loop. The command is disposed after the handler returns, so
    /// the handler must copy any Data it keeps. A missing handler only logs an error and the
    /// message is dropped.
    /// </summary>
    private ValueTask DataReceivedCallback(byte[] receivedBytes)
    {
        if (_dataReceiveCallback == null)
        {
            _eventLogger.LogError("'{callback}' is not initialized", nameof(DataReceivedCallback));
            return ValueTask.CompletedTask;
        }

        DataTranfereCommand? command = null;
        MemoryStream? memoryStream = null;

        try
        {
            memoryStream = new MemoryStream(receivedBytes);

            using BinaryReader binaryReader = new(memoryStream, Encoding.UTF8, true);

            command = DataTranfereCommand.Deserialize(binaryReader);
            _dataReceiveCallback(command);
        }
        catch (Exception ex)
        {
            _eventLogger.LogWarning(WarningEventId, "Failed deserialize command, exception '{ex}'", ex.Message);
        }
        finally
        {
            DataWiper.ClearMemoryStream(ref memoryStream, receivedBytes.Length);
            DataWiper.ClearByteArray(ref receivedBytes);
            command?.Dispose();
        }

        return ValueTask.CompletedTask;
    }

    private async ValueTask StartServerPipeAsync()
    {
        _eventLogger.LogInformation(InformationEventId, "Starting '{name}'", nameof(ProtectionServerPipe));

        try
        {
            await InitializeRulesAsync();
            await CreatePipeAsync(PipeName);

            await StartServerAsync(ConnectedCallback, _clientValidationCallback);
            await ReadDataAsync(DataReceivedCallback, DisconnectedCallback);

            _eventLogger.LogInformation(InformationEventId, "Successfully started '{name}'", nameof(ProtectionServerPipe));
        }
        catch (Exception ex)
        {
            _eventLogger.LogWarning(ErrorEventId, "Failed starting '{pipe}', exception: '{ex}'", nameof(ProtectionServerPipe), ex.Message);
            StartFailed?.Invoke();
        }
    }

    /// <summary>
    /// Disconnect comes before Close so a connected client is dropped first. A failure in either is
    /// logged, and Dispose still runs.
    /// </summary>
    private ValueTask CloseServerAsync()
    {
        try
        {
            Disconnect();
            Close();
        }
        catch (Exception ex)
        {
            _eventLogger.LogWarning(ErrorEventId, "Failed close '{pipe}', exception: '{ex}'", nameof(ProtectionServerPipe), ex.Message);
        }
        finally
        {
            Dispose();
        }

        return ValueTask.CompletedTask;
    }

    public void Initialize(Action<DataTranfereCommand> dataReceivedCallback, Func<bool>? clientValidationCallback)
    {
        _dataReceiveCallback = dataReceivedCallback;
        _clientValidationCallback = clientValidationCallback;
    }

    /// <summary>
    /// With no client connected this only logs a warning and returns. Write errors propagate to the
    /// caller, though the bytes still go to DataWiper and the command is still disposed.
    /// </summary>
    public void Send(DataTranfereCommand dataTranfereCommand)
    {
        if (!IsConnected)
        {
            _eventLogger.LogWarning(WarningEventId, "Failed send data through '{pipe}', client is not connected", nameof(ProtectionServerPipe));
            return;
        }

        byte[]? serialized = null;
        MemoryStream? memoryStream = null;

        try
        {
            memoryStream = new MemoryStream();

            using BinaryWriter binaryWriter = new(memoryStream, Encoding.UTF8, true);

            dataTranfereCommand.Serialize(binaryWriter);

            serialized = memoryStream.ToArray();

            Write(serialized);
        }
        finally
        {
            DataWiper.ClearMemoryStream(ref memoryStream, serialized?.Length ?? 0);
            DataWiper.ClearNullableByteArray(ref serialized);
            dataTranfereCommand?.Dispose();
        }
    }

    /// <summary>
    /// As async void, this returns at the first await while the start sequence runs on.
    /// StartServerPipeAsync catches its own exceptions, so none escape here.
    /// </summary>
    public async void Start()
    {
        await StartServerPipeAsync();
    }

    public async void Stop()
    {
        await CloseServerAsync();
    }
}
