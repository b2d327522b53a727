using System.Runtime.Versioning;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Verification.IPC;

namespace Solvelia.SSLVPN.Verification;

/// <summary>
/// Factory for verification services.
/// </summary>
[SupportedOSPlatform("Windows")]
public sealed class VerificationFactory
{
    #region Public-Methods

    /// <summary>
    /// Create <see cref="IIpcService"/> instance.
    /// </summary>
    /// <returns>Retuns <see cref="IIpcService"/> instance.</returns>
    public static IIpcService CreateIpc()
    {
        // Each call returns a new, stateless IpcService.
        return new IpcService();
    }

    /// <summary>
    /// Create <see cref="IVerification"/> instance.
    /// </summary>
    /// <param name="logger">Logger instance.</param>
    /// <returns>Returns <see cref="IVerification"/> instance.</returns>
    public static IVerification CreateVerification(ILogger logger)
    {
        // The logger is stored as given. Only VerifyElevatedProcess writes to it;
        // VerifyConnectingClientProcess reports failures by throwing.
        return new ProcessVerification(logger);
    }

    #endregion
}
