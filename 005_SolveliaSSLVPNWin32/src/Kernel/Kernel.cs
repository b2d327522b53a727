using System.Runtime.InteropServices;
using Solvelia.SSLVPN.Win32.Enums;
using Solvelia.SSLVPN.Win32.Exceptions;
using Solvelia.SSLVPN.Win32.Structs;

namespace Solvelia.SSLVPN.Win32.Kernel;

using NativeMethods;

internal class Kernel : IKernel
{
    /// <summary>
    /// Tells AttachConsole to use the parent process's console.
    /// </summary>
    private const int ATTACH_PARENT_PROCESS = -1;

    /// <exception cref="KernelException"></exception>
    public void AttachConsole()
    {
        if (!KernelMethods.AttachConsole(ATTACH_PARENT_PROCESS))
        {
            throw new KernelException(Marshal.GetLastWin32Error(), nameof(AttachConsole), "Failed to attach console");
        }
    }

    public void FreeConsole()
    {
        KernelMethods.FreeConsole();
    }

    /// <exception cref="KernelException"></exception>
    public void GetPhysicallyInstalledSystemMemory(out long memKb)
    {
        if (!KernelMethods.GetPhysicallyInstalledSystemMemory(out memKb))
        {
            throw new KernelException(Marshal.GetLastWin32Error(), nameof(GetPhysicallyInstalledSystemMemory), "Failed to get memory");
        }
    }

    /// <exception cref="KernelException"></exception>
    public void CloseHandle(IntPtr hObject)
    {
        if (!KernelMethods.CloseHandle(hObject))
        {
            throw new KernelException(Marshal.GetLastWin32Error(), nameof(KernelMethods.CloseHandle), "Failed to close handle");
        }
    }

    /// <exception cref="KernelException"></exception>
    public void GetNamedPipeClientProcessId(IntPtr Pipe, out uint ClientProcessId)
    {
        if (!KernelMethods.GetNamedPipeClientProcessId(Pipe, out ClientProcessId))
        {
            throw new KernelException(Marshal.GetLastWin32Error(), nameof(GetNamedPipeClientProcessId), "Failed to get process id");
        }
    }

    public bool OpenProcessToken(IntPtr processHandle, int desiredAccess, out IntPtr tokenHandle)
    {
        return KernelMethods.OpenProcessToken(processHandle, desiredAccess, out tokenHandle);
    }

    /// <param name="tokenHandle">Receives a handle to the access token.</param>
    /// <param name="tokenInformationClass">Specifies a value from the TOKEN_INFORMATION_CLASS enumerated type to identify the type of information the function retrieve</param>
    /// <param name="tokenInformation">struct TOKEN_INFORMATION corresponding to the tokenInformationClass</param>
    /// <param name="tokenInformationLength">Specifies an application-allocated output buffer.</param>
    /// <param name="returnLength">Receives the required size, in bytes, of the buffer pointed to by tokenInformation</param>
    /// <exception cref="KernelException"></exception>
    public void GetTokenInformation(
        IntPtr tokenHandle,
        int tokenInformationClass,
        out TOKEN_ELEVATION_TYPE tokenInformation,
        int tokenInformationLength,
        out uint returnLength)
    {
        if (!KernelMethods.GetTokenInformation(
            tokenHandle: tokenHandle,
            tokenInformationClass: tokenInformationClass,
            tokenInformation: out tokenInformation,
            tokenInformationLength: tokenInformationLength,
            returnLength: out returnLength))
        {
            throw new KernelException(Marshal.GetLastWin32Error(), nameof(GetTokenInformation), "Failed to get token information");
        }
    }

    public bool ShouldSystemUseDarkMode()
    {
        return KernelMethods.ShouldSystemUseDarkMode();
    }

    /// <inheritdoc />
    public MEMORY_STATUS GetGlobalMemoryStatus()
    {
        var memStatus = new MEMORY_STATUS();
        // Needs the dwLength set in the MEMORY_STATUS constructor.
        if (KernelMethods.GlobalMemoryStatusEx(memStatus))
        {
            return memStatus;
        }

        throw new KernelException(Marshal.GetLastWin32Error(), nameof(GetGlobalMemoryStatus), "Unable to get memory status.");
    }

    /// <summary>
    /// Unlike the overload above, this one never throws.
    /// </summary>
    public ulong GetPhysicallyInstalledSystemMemory()
    {
        // The API reports kilobytes; the result is in bytes, e.g. 16777216 KB gives 17179869184.
        // Failure returns 0 instead of throwing.
        return KernelMethods.GetPhysicallyInstalledSystemMemory(out ulong totalMem) ? totalMem * 1024 : 0;
    }
}
