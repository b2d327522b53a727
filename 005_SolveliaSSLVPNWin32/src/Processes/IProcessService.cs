using System.Runtime.Versioning;
using Solvelia.SSLVPN.Win32.Structs;

namespace Solvelia.SSLVPN.Win32.Processes;

public interface IProcessService : IDisposable
{
    /// <summary>
    /// A duplicate-access token of this process; released when the service is disposed.
    /// </summary>
    IntPtr GetCurrentProcessToken();

    /// <summary>
    /// True when the token of the given process belongs to the Administrators role.
    /// </summary>
    [SupportedOSPlatform("Windows")]
    bool IsRunningElevated(IntPtr currentProcessHandle);

    /// <summary>
    /// Starts the application with the user's token and environment on the interactive desktop.
    /// </summary>
    PROCESS_INFORMATION StartClient(IntPtr userToken, string workingDir, string applicationPath);

    /// <summary>
    /// Starts the application with the shell's token in a new console.
    /// </summary>
    PROCESS_INFORMATION StartClientDebug(string workingDir, string applicationPath);

    /// <summary>
    /// Starts the application with its arguments under a duplicate of the given token.
    /// </summary>
    PROCESS_INFORMATION CreateProcessWithToken(IntPtr processToken, string applicationPath, string arguments);
}
