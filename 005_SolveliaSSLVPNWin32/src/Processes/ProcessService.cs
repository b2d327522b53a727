using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Solvelia.SSLVPN.Win32.Enums;
using Solvelia.SSLVPN.Win32.Structs;
using System.Runtime.Versioning;
using System.Security.Principal;

namespace Solvelia.SSLVPN.Win32.Processes;

using NativeMethods;

/// <summary>
/// Opens and duplicates access tokens and starts processes from them; every handle it gets is kept
/// in one list and released on Dispose.
/// </summary>
internal class ProcessService : IProcessService
{
    private const int CREATE_UNICODE_ENVIRONMENT = 0x00000400;
    private const int TOKEN_DUPLICATE = 0x0002;
    private const uint STARTF_USESHOWWINDOW = 0x00000001;
    private const int SW_SHOW = 5;
    private const uint MAXIMUM_ALLOWED = 0x02000000;
    private const int CREATE_NEW_CONSOLE = 0x00000010;
    private const int NORMAL_PRIORITY_CLASS = 0x00000020;
    private const int DETACHED_PROCESS = 0x00000008;
    /// <summary>
    /// Interactive window station and desktop, so the started process shows on the user's screen.
    /// </summary>
    private const string DEFAULT_DESKTOP = "winsta0\\default";

    [DllImport("Userenv.dll", SetLastError = true)]
    private static extern bool CreateEnvironmentBlock(out IntPtr lpEnvironment,
                                                      IntPtr hToken,
                                                      bool bInherit);

    [DllImport("Userenv.dll", SetLastError = true)]
    private static extern bool DestroyEnvironmentBlock(IntPtr lpEnvironment);

    /// <summary>
    /// Shared across all calls, so an error path that disposes it also releases handles from
    /// earlier successful calls.
    /// </summary>
    private readonly IntPtrs _intPtrs = new();

    /// <inheritdoc />
    public IntPtr GetCurrentProcessToken()
    {
        if (!KernelMethods.OpenProcessToken(
            processHandle: Process.GetCurrentProcess().Handle,
            desiredAccess: TOKEN_DUPLICATE,
            tokenHandle: out var processToken))
        {
            KernelMethods.CloseHandle(processToken);
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        _intPtrs.AddHandleToList(ref processToken);
        return processToken;
    }

    /// <inheritdoc />
    [SupportedOSPlatform("Windows")]
    public bool IsRunningElevated(IntPtr currentProcessHandle)
    {
        var tokenHandle = IntPtr.Zero;
        var sa = new SECURITY_ATTRIBUTES();
        sa.Length = Marshal.SizeOf(sa);

        if (!KernelMethods.OpenProcessToken(currentProcessHandle, TOKEN_DUPLICATE, out var processToken))
        {
            KernelMethods.CloseHandle(processToken);
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        _intPtrs.AddHandleToList(ref processToken);

        if (!KernelMethods.DuplicateTokenEx(processToken, MAXIMUM_ALLOWED, ref sa,
            (int) SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation, (int) TOKEN_TYPE.TokenPrimary, ref tokenHandle))
        {
            _intPtrs.Dispose();
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        _intPtrs.AddHandleToList(ref tokenHandle);

        // A WindowsIdentity needs a token with more access than TOKEN_DUPLICATE, so the duplicated
        // MAXIMUM_ALLOWED token is used.
        var principal = new WindowsPrincipal(new WindowsIdentity(tokenHandle));
        return principal.IsInRole(WindowsBuiltInRole.Administrator);
    }

    /// <inheritdoc />
    public PROCESS_INFORMATION StartClient(IntPtr userToken, string workingDir, string applicationPath)
    {
        var duplicatedToken = IntPtr.Zero;
        var securityAttributes = new SECURITY_ATTRIBUTES();
        securityAttributes.Length = Marshal.SizeOf(securityAttributes);

        if (!KernelMethods.DuplicateTokenEx(
                userToken,
                MAXIMUM_ALLOWED,
                ref securityAttributes,
                (int) SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation,
                (int) TOKEN_TYPE.TokenPrimary,
                ref duplicatedToken))
        {
            _intPtrs.Dispose();
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        _intPtrs.AddHandleToList(ref duplicatedToken);

        var startupInfo = new STARTUPINFO
        {
            lpDesktop = DEFAULT_DESKTOP,
            dwFlags = STARTF_USESHOWWINDOW,
            wShowWindow = SW_SHOW,
        };
        startupInfo.cb = Marshal.SizeOf(startupInfo);

        // A Unicode environment flag is needed because CreateEnvironmentBlock builds a Unicode
        // block.
        var dwCreationFlags = CREATE_UNICODE_ENVIRONMENT |
                              NORMAL_PRIORITY_CLASS |
                              DETACHED_PROCESS;

        // Passing true inherits the current process's variables into the user's block.
        if (!CreateEnvironmentBlock(out var pEnv, duplicatedToken, true))
        {
            _intPtrs.Dispose();
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        var created = KernelMethods.CreateProcessAsUser(
            duplicatedToken,
            null,
            applicationPath,
            ref securityAttributes,
            ref securityAttributes,
            false,
            dwCreationFlags,
            pEnv,
            workingDir,
            ref startupInfo,
            out var processInformation);

        // The block is freed right after the call in both outcomes; the child has its own copy by
        // then.
        DestroyEnvironmentBlock(pEnv);

        if (!created)
        {
            _intPtrs.Dispose();
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        // The caller gets the raw handles, but they stay registered and are released when this
        // service is disposed.
        _intPtrs.AddHandleToList(ref processInformation.hProcess);
        _intPtrs.AddHandleToList(ref processInformation.hThread);
        return processInformation;
    }

    /// <inheritdoc />
    public PROCESS_INFORMATION StartClientDebug(string workingDir, string applicationPath)
    {
        var token = IntPtr.Zero;
        var securityAttributes = new SECURITY_ATTRIBUTES();
        securityAttributes.Length = Marshal.SizeOf(securityAttributes);

        var windowHandle = KernelMethods.GetShellWindow();

        _ = KernelMethods.GetWindowThreadProcessId(windowHandle, out var shellProcessId);

        if (!KernelMethods.OpenProcessToken(Process.GetProcessById((int) shellProcessId).Handle, TOKEN_DUPLICATE,
                out var shellToken))
        {
            throw new Win32Exception();
        }

        if (!KernelMethods.DuplicateTokenEx(shellToken, MAXIMUM_ALLOWED, ref securityAttributes,
            (int) SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation, (int) TOKEN_TYPE.TokenPrimary, ref token))
        {
            _intPtrs.Dispose();
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        _intPtrs.AddHandleToList(ref token);

        var si = new STARTUPINFO();
        si.cb = Marshal.SizeOf(si);

        // CreateProcessWithTokenW loads the user's profile, and a new console is opened for the
        // child.
        if (!KernelMethods.CreateProcessWithTokenW(token,
            KernelMethods.LOGON_WITH_PROFILE,
            null,
            applicationPath,
            CREATE_NEW_CONSOLE,
            IntPtr.Zero,
            workingDir,
            ref si,
            out var processInformation))
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        _intPtrs.AddHandleToList(ref processInformation.hProcess);
        _intPtrs.AddHandleToList(ref processInformation.hThread);

        return processInformation;
    }

    /// <inheritdoc />
    public PROCESS_INFORMATION CreateProcessWithToken(IntPtr processToken, string applicationPath, string arguments)
    {
        var processInformation = new PROCESS_INFORMATION();
        var duplicateToken = IntPtr.Zero;
        var securityAttributes = new SECURITY_ATTRIBUTES();
        securityAttributes.Length = Marshal.SizeOf(securityAttributes);

        if (!KernelMethods.DuplicateTokenEx(processToken,
            MAXIMUM_ALLOWED,
            ref securityAttributes,
            (int) SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation,
            (int) TOKEN_TYPE.TokenPrimary, ref duplicateToken))
        {
            _intPtrs.Dispose();
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        var startupInfo = new STARTUPINFO
        {
            cb = Marshal.SizeOf<STARTUPINFO>(), lpDesktop = DEFAULT_DESKTOP
        };

        _intPtrs.AddHandleToList(ref duplicateToken);

        var flags = NORMAL_PRIORITY_CLASS | CREATE_NEW_CONSOLE;
        // Joined with a single space into one command line; a path with spaces is not quoted here.
        var commands = applicationPath + " " + arguments;

        // Handle inheritance is on, and the null environment and directory take this process's
        // own.
        if (!KernelMethods.CreateProcessAsUser(
            duplicateToken,
            null,
            commands,
            ref securityAttributes,
            ref securityAttributes,
            true,
            flags,
            IntPtr.Zero,
            null,
            ref startupInfo,
            out processInformation))
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        _intPtrs.AddHandleToList(ref processInformation.hProcess);
        _intPtrs.AddHandleToList(ref processInformation.hThread);

        return processInformation;
    }

    /// <inheritdoc />
    public void Dispose()
    {
        _intPtrs.Dispose();
    }
}
