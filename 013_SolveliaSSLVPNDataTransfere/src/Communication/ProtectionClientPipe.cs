/*
 * Blocking request-reply client. Start creates the pipe, connects within 5 seconds and runs the
 * check set by Initialize; any failure is logged and raised through StartFailed instead of thrown.
 * Send serializes a command, writes it with retries and waits for the server's reply message. Stop
 * closes and disposes the stream.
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

namespace Solvelia.SSLVPN.DataTransfere.Communication;

[SupportedOSPlatform("Windows")]
internal class ProtectionClientPipe : ClientPipeBase, IProtectionClientPipe
{
    private readonly ILogger _eventLogger;

    /// <summary>
    /// Stays null until Initialize runs, and StartClient then skips validation, so Initialize must
    /// come before Start.
    /// </summary>
    private Func<bool>? _validationCallback;

    public event Action? Connected;
    public event Action? StartFailed;

    public ProtectionClientPipe(ILoggerFactory loggerFacatory, string pipeName) : base(pipeName)
    {
        _eventLogger = loggerFacatory.CreateLogger<ProtectionClientPipe>();
    }

    private void ConnectedCallback()
    {
        _eventLogger.LogInformation("Connected to server");

        Connected?.Invoke();
    }

    private void StartClientPipe()
    {
        _eventLogger.LogInformation("Starting '{name}'", nameof(ProtectionClientPipe));

        try
        {
            CreatePipe(PipeName);

            StartClient(ConnectedCallback, _validationCallback);

            _eventLogger.LogInformation("Successfully started '{name}'", nameof(ProtectionClientPipe));
        }
        catch (Exception ex)
        {
            _eventLogger.LogError("Failed starting '{pipe}', exception: '{ex}'", nameof(ProtectionClientPipe), ex.Message);
            StartFailed?.Invoke();
        }
    }

    /// <summary>
    /// Dispose runs even if Close throws, and that exception still leaves Stop.
    /// </summary>
    private void StopClientPipe()
    {
        try
        {
            Close();
        }
        finally
        {
            Dispose();
        }
    }

    /// <summary>
    /// Returns null and raises StartFailed on any failure, including a write that runs out of
    /// retries or a reply that fails to decode. The caller's command is zeroed and disposed in
    /// every case, so it cannot be sent again.
    /// </summary>
    public DataTranfereCommand? Send(DataTranfereCommand dataTranfereCommand)
    {
        byte[]? serialized = null;
        MemoryStream? memoryStream = null;

        try
        {
            memoryStream = new MemoryStream();

            using BinaryWriter binaryWriter = new(memoryStream, Encoding.UTF8, true);

            dataTranfereCommand.Serialize(binaryWriter);

            // ToArray copies the written bytes; both the copy and the stream go to DataWiper in
            // finally.
            serialized = memoryStream.ToArray();

            WriteData(serialized);

            return ReadData();
        }
        catch (Exception ex)
        {
            _eventLogger.LogWarning("Failed send data through '{pipe}', exception: '{ex}'", nameof(ProtectionClientPipe), ex.Message);
            StartFailed?.Invoke();
            return null;
        }
        finally
        {
            DataWiper.ClearMemoryStream(ref memoryStream, serialized?.Length ?? 0);
            DataWiper.ClearNullableByteArray(ref serialized);
            dataTranfereCommand?.Dispose();
        }
    }

    public void Initialize(Func<bool>? validationCallback)
    {
        _validationCallback = validationCallback;
    }

    public void Start()
    {
        StartClientPipe();
    }

    public void Stop()
    {
        StopClientPipe();
    }
}
