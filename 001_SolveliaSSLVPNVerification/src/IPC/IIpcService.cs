using System.Diagnostics;
using System.IO.Pipes;

namespace Solvelia.SSLVPN.Verification.IPC;

/// <summary>
/// IPC service
/// </summary>
public interface IIpcService
{
    /// <summary>
    /// Get the client process from the server-client connection.
    /// </summary>
    /// <param name="namedPipeServerStream">IPC Server.</param>
    /// <returns>Returns client process.</returns>
    Process GetNamedPipeClientProcess(NamedPipeServerStream namedPipeServerStream);

    /// <summary>
    /// Get the server process from the client-server connection.
    /// </summary>
    /// <param name="namedPipeClientStream">IPC Client.</param>
    /// <returns>Returns server process.</returns>
    Process GetNamedPipeServerProcess(NamedPipeClientStream namedPipeClientStream);
}
