using System.Runtime.InteropServices;
using Solvelia.SSLVPN.Win32.Enums;

#pragma warning disable SYSLIB1054

namespace Solvelia.SSLVPN.Win32.NativeMethods;

/// <summary>
/// Windows Security Center functions; each returns an HRESULT (S_OK is 0).
/// </summary>
internal static class WscMethods
{
    /// <summary>
    /// Called by the Security Center when a provider's health changes. The native routine is an
    /// LPTHREAD_START_ROUTINE; its context argument and result are not used here.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi)]
    public delegate void WSC_SECURITY_NOTIFICATION_CALLBACK();

    [DllImport("wscapi.dll")]
    public static extern int WscGetSecurityProviderHealth(WSC_SECURITY_PROVIDER Providers, out WSC_SECURITY_PROVIDER_HEALTH pHealth);

    [DllImport("wscapi.dll")]
    public static extern int WscRegisterForChanges(
        IntPtr Reserved,
        out IntPtr phCallbackRegistration,
        WSC_SECURITY_NOTIFICATION_CALLBACK lpCallbackAddress,
        IntPtr pContext);

    [DllImport("wscapi.dll")]
    public static extern int WscUnRegisterChanges(IntPtr hRegistrationHandle);
}
