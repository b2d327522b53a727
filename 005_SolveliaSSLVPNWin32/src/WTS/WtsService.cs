/*
 * Queries Terminal Services sessions and account data for the interactive user. The first session
 * in the Active state is found by enumerating sessions on the local server. That session's user
 * name comes from WTSQuerySessionInformation, and GetUserInfo resolves a name to its domain and
 * string SID through LookupAccountName. User tokens are recorded in _intPtrs, which Dispose
 * disposes.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using Solvelia.SSLVPN.Win32.Enums;
using Solvelia.SSLVPN.Win32.Exceptions;
using Solvelia.SSLVPN.Win32.NativeMethods;
using Solvelia.SSLVPN.Win32.Structs;

namespace Solvelia.SSLVPN.Win32.WTS;

internal class WtsService : IWtsService, IDisposable
{
    private readonly IntPtrs _intPtrs = new IntPtrs();

    private const int WTS_CURRENT_SESSION = -1;

    /// <summary>
    /// A zero server handle targets the local server, and a false result becomes a WtsException;
    /// the caller owns ppBuffer and frees it with WTSFreeMemory.
    /// </summary>
    private void WTSQuerySessionInformation(int SessionId, WTS_INFO_CLASS WTSInfoClass, out IntPtr ppBuffer, out uint BytesReturned)
    {
        if (!WtsMethods.WTSQuerySessionInformation(IntPtr.Zero, SessionId, WTSInfoClass, out ppBuffer, out BytesReturned))
        {
            throw new WtsException(Marshal.GetLastWin32Error(), "WTSQuerySessionInformation", "Failed to query session information");
        }
    }

    /// <summary>
    /// Walks the returned WTS_SESSION_INFO array by moving a pointer forward one struct size at a
    /// time. For example, with session 0 disconnected and session 1 active, it reads offset 0, then
    /// offset structSize, and returns 1. It returns -1 when enumeration fails or no session is
    /// active. The pointer is passed by ref so the caller can free the array even after an early
    /// return.
    /// </summary>
    private static int EnumerateSessions(ref IntPtr sessionInfoPtr)
    {
        if (!WtsMethods.WTSEnumerateSessions(IntPtr.Zero, 0, 1, out sessionInfoPtr, out int sessionCount))
        {
            return -1;
        }

        int structSize = Marshal.SizeOf(typeof(WTS_SESSION_INFO));
        IntPtr current = sessionInfoPtr;

        for (int i = 0; i < sessionCount; i++)
        {
            WTS_SESSION_INFO sessionInfo = Marshal.PtrToStructure<WTS_SESSION_INFO>(current);
            if (sessionInfo.State == Enums.WTS_CONNECTSTATE_CLASS.WTSActive)
            {
                return sessionInfo.SessionId;
            }

            current += structSize;
        }

        return -1;
    }

    /// <summary>
    /// The enumeration buffer is freed in finally, whatever EnumerateSessions returns.
    /// </summary>
    private static int GetFirstActiveSession()
    {
        IntPtr sessionInfoPtr = IntPtr.Zero;
        IntPtr userPtr = IntPtr.Zero;

        try
        {
            return EnumerateSessions(ref sessionInfoPtr);
        }
        finally
        {
            if (sessionInfoPtr != IntPtr.Zero)
            {
                WtsMethods.WTSFreeMemory(sessionInfoPtr);
            }

            if (userPtr != IntPtr.Zero)
            {
                WtsMethods.WTSFreeMemory(userPtr);
            }
        }
    }

    public IntPtr GetUserToken(int sessionId)
    {
        // On failure the token is closed before throwing; on success it is recorded in _intPtrs
        // before being returned.
        if (!WtsMethods.WTSQueryUserToken(sessionId, out IntPtr token))
        {
            KernelMethods.CloseHandle(token);
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        _intPtrs.AddHandleToList(ref token);

        return token;
    }

    /// <summary>
    /// A thrown exception maps to WTS_CURRENT_SESSION (-1). A failed or empty enumeration also
    /// returns -1 without throwing, so the two cases look the same to callers.
    /// </summary>
    public int GetActiveSession()
    {
        try
        {
            return GetFirstActiveSession();
        }
        catch
        {
            return WTS_CURRENT_SESSION;
        }
    }

    public string GetUserNameFromSession()
    {
        IntPtr ppBuffer = IntPtr.Zero;

        try
        {
            // When no session is active, -1 is passed on, and WTSQuerySessionInformation treats
            // that as the current session.
            int sessionId = GetFirstActiveSession();
            WTSQuerySessionInformation(sessionId, WTS_INFO_CLASS.WTSUserName, out ppBuffer, out uint _);

            return Marshal.PtrToStringUni(ppBuffer);
        }
        finally
        {
            if (ppBuffer != IntPtr.Zero)
            {
                WtsMethods.WTSFreeMemory(ppBuffer);
            }
        }
    }

    public USER_INFO GetUserInfo(string userName)
    {
        // LookupAccountName runs twice. The first call uses no SID buffer and zero lengths, so it
        // fails on purpose and reports the required SidLength and DomainNameLength. Those sizes
        // then set up the buffers for the second call.
        var userInfo = new USER_INFO { SidLength = 0, DomainNameLength = 0 };

        var domainName = new StringBuilder();

        _ = KernelMethods.LookupAccountName(IntPtr.Zero, userName, IntPtr.Zero, ref userInfo.SidLength, domainName, ref userInfo.DomainNameLength, out int _);

        IntPtr sidBuffer = Marshal.AllocHGlobal((int)userInfo.SidLength);
        domainName.EnsureCapacity((int)userInfo.DomainNameLength);

        if (!KernelMethods.LookupAccountName(IntPtr.Zero, userName, sidBuffer, ref userInfo.SidLength, domainName, ref userInfo.DomainNameLength, out int _))
        {
            Marshal.FreeHGlobal(sidBuffer);
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        if (!KernelMethods.ConvertSidToStringSid(sidBuffer, out IntPtr sidStringBuffer))
        {
            Marshal.FreeHGlobal(sidBuffer);
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        string? sid = Marshal.PtrToStringAuto(sidStringBuffer);

        Marshal.FreeHGlobal(sidBuffer);
        Marshal.FreeHGlobal(sidStringBuffer);

        userInfo.DomainName = domainName.ToString();
        // A null or empty conversion result is stored as an empty string, so Sid is never null.
        userInfo.Sid = !string.IsNullOrEmpty(sid) ? sid : string.Empty;

        return userInfo;
    }


    public void Dispose()
    {
        _intPtrs.Dispose();
    }
}
