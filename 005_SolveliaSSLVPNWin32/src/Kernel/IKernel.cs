using Solvelia.SSLVPN.Win32.Enums;
using Solvelia.SSLVPN.Win32.Structs;

namespace Solvelia.SSLVPN.Win32.Kernel;

public interface IKernel
{
    /// <summary>
    /// Attaches the process to its parent's console; throws KernelException on failure.
    /// </summary>
    void AttachConsole();

    void FreeConsole();

    /// <summary>
    /// Installed memory in kilobytes; throws KernelException on failure.
    /// </summary>
    void GetPhysicallyInstalledSystemMemory(out long memKb);

    /// <summary>
    /// Throws KernelException when the handle cannot be closed.
    /// </summary>
    void CloseHandle(IntPtr hObject);

    /// <summary>
    /// Process id of the client at the other end of a named pipe; throws KernelException on failure.
    /// </summary>
    void GetNamedPipeClientProcessId(IntPtr Pipe, out uint ClientProcessId);

    bool OpenProcessToken(IntPtr processHandle, int desiredAccess, out IntPtr tokenHandle);

    /// <summary>
    /// Throws KernelException when the token information cannot be read.
    /// </summary>
    void GetTokenInformation(
        IntPtr tokenHandle,
        int tokenInformationClass,
        out TOKEN_ELEVATION_TYPE tokenInformation,
        int tokenInformationLength,
        out uint returnLength);

    /// <summary>
    /// True when Windows is set to the dark app mode.
    /// </summary>
    bool ShouldSystemUseDarkMode();

    /// <summary>
    /// Reads the global memory status; throws KernelException on failure.
    /// </summary>
    MEMORY_STATUS GetGlobalMemoryStatus();

    /// <summary>
    /// Installed memory in bytes, or 0 on failure.
    /// </summary>
    ulong GetPhysicallyInstalledSystemMemory();
}
