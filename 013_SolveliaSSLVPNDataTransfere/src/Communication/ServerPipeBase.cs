/*
 * Server end of a local Windows named pipe in message mode. A derived class adds access rules,
 * creates the pipe with that ACL, and waits for and validates a client. It then runs a read loop
 * that assembles messages in a shared 2048-byte buffer and list and passes each one to a callback.
 * Write and WriteAsync send and flush one message, and Disconnect, Close and Dispose tear the
 * connection down in that order.
 */
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DataTransfere.Exceptions;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.DataTransfere.Communication;

[SupportedOSPlatform("Windows")]
internal abstract class ServerPipeBase : PipeBase
{
    private NamedPipeServerStream? _namedPipeServerStream;
    private readonly PipeSecurity _pipeSecurity;

    private byte[] _buffer = new byte[2048];
    private List<byte> _data = [];

    public string PipeName { get; }
    public NamedPipeServerStream? PipeStream => _namedPipeServerStream;
    public bool IsConnected => _namedPipeServerStream?.IsConnected ?? false;

    /// <summary>
    /// Event ids for the derived class's log calls; each defaults to 0 until set.
    /// </summary>
    public EventId InformationEventId { get; set; } = 0;
    public EventId WarningEventId { get; set; } = 0;
    public EventId ErrorEventId { get; set; } = 0;

    public ServerPipeBase(string pipeName) : base()
    {
        _pipeSecurity = new PipeSecurity();

        PipeName = pipeName;
    }

    /// <summary>
    /// Grants built-in Users read and write, and Administrators and LocalSystem full control. The
    /// rules go into the shared PipeSecurity, so this must run before CreatePipeAsync for the pipe
    /// to carry them.
    /// </summary>
    protected ValueTask InitializeRulesAsync()
    {
        // Security identifiers
        SecurityIdentifier? sidUsers = new(WellKnownSidType.BuiltinUsersSid, null);
        SecurityIdentifier? sidAdministrators = new(WellKnownSidType.BuiltinAdministratorsSid, null);
        SecurityIdentifier? sidSystem = new(WellKnownSidType.LocalSystemSid, null);

        PipeAccessRule? allowedUserAccessRule = new(sidUsers, PipeAccessRights.ReadWrite, AccessControlType.Allow);
        PipeAccessRule? administratorAccessRule = new(sidAdministrators, PipeAccessRights.FullControl, AccessControlType.Allow);
        PipeAccessRule? systemAccessRule = new(sidSystem, PipeAccessRights.FullControl, AccessControlType.Allow);

        // Pipe access controll list
        _pipeSecurity.AddAccessRule(allowedUserAccessRule);
        _pipeSecurity.AddAccessRule(administratorAccessRule);
        _pipeSecurity.AddAccessRule(systemAccessRule);

        return ValueTask.CompletedTask;
    }

    /// <summary>
    /// MaxAllowedServerInstances lets more server instances with the same name exist, but each call
    /// replaces the stored stream with the newest one. Handles are not inheritable.
    /// </summary>
    protected ValueTask CreatePipeAsync(string name)
    {
        if (_pipeSecurity == null)
            throw new PipeInvalidOperationException(1003, "ReadDataAsync", "Call 'InitializeRulesAsync' first.");

        _namedPipeServerStream = NamedPipeServerStreamAcl.Create(name,
            PipeDirection.InOut,
            NamedPipeServerStream.MaxAllowedServerInstances,
            PipeTransmissionMode.Message,
            PipeOptions.Asynchronous,
            0,
            0,
            _pipeSecurity,
            HandleInheritability.None);

        return ValueTask.CompletedTask;
    }

    /// <summary>
    /// Partial reads accumulate until IsMessageComplete: 3000 bytes arrive as 2048 then 952, and
    /// the callback gets all 3000. The stream is flushed before the callback, and the copy and list
    /// go to DataWiper after it.
    /// </summary>
    private async ValueTask ReadDataFromPipeAsync(NamedPipeServerStream pipeStream, Func<byte[], ValueTask> dataReceivedCallback)
    {
        while (pipeStream.IsConnected)
        {
            int bytesRead = await pipeStream.ReadAsync(_buffer);

            if (bytesRead <= 0)
                break;

            AppendBytesToList(ref _data, ref _buffer, bytesRead);

            if (pipeStream.IsMessageComplete)
            {
                await pipeStream.FlushAsync();
                byte[] dataArray = _data.ToArray();
                await dataReceivedCallback(dataArray);

                DataWiper.ClearByteArray(ref dataArray);
                DataWiper.ClearByteList(ref _data);
            }
        }
    }

    /// <summary>
    /// disconnectedCallback runs only when the loop ends by disconnect or a zero-byte read; an
    /// exception from a read or from the callback skips it.
    /// </summary>
    protected async ValueTask ReadDataAsync(Func<byte[], ValueTask> dataReceiveCallback, Action? disconnectedCallback)
    {
        if (_namedPipeServerStream == null)
            throw new PipeInvalidOperationException(1003, "ReadDataAsync", "Pipe is not initialized.");

        await ReadDataFromPipeAsync(_namedPipeServerStream, dataReceiveCallback);

        disconnectedCallback?.Invoke();
    }

    protected async ValueTask WriteAsync(byte[] sendingBytes)
    {
        if (_namedPipeServerStream == null)
            throw new PipeInvalidOperationException(1003, "WriteAsync", "Pipe is not initialized.");

        try
        {
            await _namedPipeServerStream.WriteAsync(sendingBytes);
            await _namedPipeServerStream.FlushAsync();
        }
        finally
        {
            DataWiper.ClearByteArray(ref sendingBytes);
        }
    }

    /// <summary>
    /// Blocks until the message is written and flushed; the array goes to DataWiper even on
    /// failure.
    /// </summary>
    protected void Write(byte[] sendingBytes)
    {
        if (_namedPipeServerStream == null)
            throw new PipeInvalidOperationException(1003, "Write", "Pipe is not initialized.");

        try
        {
            _namedPipeServerStream.Write(sendingBytes, 0, sendingBytes.Length);
            _namedPipeServerStream.Flush();
        }
        finally
        {
            DataWiper.ClearByteArray(ref sendingBytes);
        }
    }

    /// <summary>
    /// Waits with no timeout for a client. The validation check runs after the connection is made,
    /// and a false result throws PipeSecurityException before connectedCallback.
    /// </summary>
    protected async Task StartServerAsync(Action? connectedCallback, Func<bool>? clientValidationCallback)
    {
        if (_namedPipeServerStream == null)
            throw new PipeInvalidOperationException(1003, "StartServerAsync", "Call 'CreatePipeAsync' first.");
        
        await _namedPipeServerStream.WaitForConnectionAsync();

        if (clientValidationCallback != null &&
            !clientValidationCallback())
            throw new PipeSecurityException(1004);

        connectedCallback?.Invoke();
    }

    /// <summary>
    /// Skipped when no client is connected, so Stop can call it whether or not a client ever
    /// arrived.
    /// </summary>
    protected void Disconnect()
    {
        if (_namedPipeServerStream?.IsConnected ?? false)
        {
            _namedPipeServerStream?.Disconnect();
        }
    }

    protected void Close()
    {
        _namedPipeServerStream?.Close();
    }

    /// <summary>
    /// Nulls the field, so later calls that need the stream throw PipeInvalidOperationException
    /// until CreatePipeAsync runs again.
    /// </summary>
    protected void Dispose()
    {
        _namedPipeServerStream?.Dispose();
        _namedPipeServerStream = null;
    }
}
