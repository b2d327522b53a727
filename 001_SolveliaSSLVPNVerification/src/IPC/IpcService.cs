/*
 * Finds the process at the other end of a named pipe by reading its process ID from the Windows
 * pipe handle through kernel32, then opening it with Process.GetProcessById. The private helpers
 * return -1 when the handle is invalid or closed or the native call fails. The public methods turn
 * that -1 into an InvalidOperationException, so callers get either a Process or an exception.
 */
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Runtime.InteropServices;

namespace Solvelia.SSLVPN.Verification.IPC;

internal class IpcService : IIpcService
{
    #region GetNamedPipeClientId/GetNamedPipeServerId

    [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern bool GetNamedPipeClientProcessId(nint Pipe, out uint clientProcessId);

    [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern bool GetNamedPipeServerProcessId(nint Pipe, out uint serverProcessId);

    private static int GetNamedPipeClientId(NamedPipeServerStream namedPipeServerStream)
    {
        // The handle is checked first so an invalid or closed handle never reaches the native
        // call, and it gives the same -1 as a failed call.
        if (namedPipeServerStream.SafePipeHandle.IsInvalid || namedPipeServerStream.SafePipeHandle.IsClosed)
            return -1;

        // DangerousGetHandle passes the raw handle without taking a reference, so the stream must
        // stay open during the call; the uint ID is cast to int for GetProcessById.
        if (GetNamedPipeClientProcessId(namedPipeServerStream.SafePipeHandle.DangerousGetHandle(), out var processId))
            return (int)processId;

        return -1;
    }

    private static int GetNamedPipeServerId(NamedPipeClientStream namedPipeClientStream)
    {
        if (namedPipeClientStream.SafePipeHandle.IsInvalid || namedPipeClientStream.SafePipeHandle.IsClosed)
            return -1;

        if (GetNamedPipeServerProcessId(namedPipeClientStream.SafePipeHandle.DangerousGetHandle(), out var processId))
            return (int)processId;

        return -1;
    }

    #endregion

    #region Public-Methods

    /// <inheritdoc />
    public Process GetNamedPipeClientProcess(NamedPipeServerStream namedPipeServerStream)
    {
        if (namedPipeServerStream == null)
            throw new InvalidOperationException($"{nameof(NamedPipeServerStream)} is (null).");

        var processId = GetNamedPipeClientId(namedPipeServerStream);
        if (processId == -1) throw new InvalidOperationException("NamedPipeServerProcess id is -1");

        // GetProcessById can still throw if the process exits after its ID was read.
        return Process.GetProcessById(processId);
    }
    
    /// <inheritdoc />
    public Process GetNamedPipeServerProcess(NamedPipeClientStream namedPipeClientStream)
    {
        if (namedPipeClientStream == null)
            throw new InvalidOperationException($"{nameof(NamedPipeClientStream)} is (null).");

        var processId = GetNamedPipeServerId(namedPipeClientStream);
        if (processId == -1) throw new InvalidOperationException("NamedPipeServerProcess id is -1");

        return Process.GetProcessById(processId);
    }

    #endregion
}
