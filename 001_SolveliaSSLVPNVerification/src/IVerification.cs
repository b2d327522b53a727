using System.IO.Pipes;

namespace Solvelia.SSLVPN.Verification;

/// <summary>
/// Verification service.
/// </summary>
public interface IVerification
{
    /// <summary>
    /// Verify elevated process.
    /// </summary>
    /// <param name="namedPipeClientStream">IPC Client.</param>
    /// <returns>Returns true if verification succeed, other wise false.</returns>
    bool VerifyElevatedProcess(NamedPipeClientStream namedPipeClientStream);

    /// <summary>
    /// Verification requestion process.
    /// </summary>
    /// <param name="namedPipeServerStream">IPC-Server</param>
    /// <returns>Return true if verification succeed, otherwise false</returns>
    bool VerifyConnectingClientProcess(NamedPipeServerStream namedPipeServerStream);
}
