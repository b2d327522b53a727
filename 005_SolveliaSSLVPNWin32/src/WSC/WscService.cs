/*
 * Exposes Windows Security Center state and watches the UAC admin consent policy key. Static
 * helpers read a provider's health from Security Center or map the ConsentPromptBehaviorAdmin
 * registry value to a health level. An instance has two separate notification paths.
 * RegisterCallback hands the constructor's action to Security Center. RegisterUACChanges starts a
 * background thread that opens the policy key, blocks on change notifications and raises
 * UACChanged after each one. Dispose clears the loop flag, closes the key handle and unregisters
 * the callback.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Solvelia.SSLVPN.Win32.NativeMethods;
using Solvelia.SSLVPN.Win32.Enums;
using Solvelia.SSLVPN.Win32.Exceptions;
using System.Threading;

namespace Solvelia.SSLVPN.Win32.WSC;

[System.Runtime.Versioning.SupportedOSPlatform("Windows")]
public class WscService : IWscService, IDisposable
{
    /// <summary>
    /// Held in a field so the delegate handed to native code stays reachable for as long as the
    /// registration lasts.
    /// </summary>
    private readonly WscMethods.WSC_SECURITY_NOTIFICATION_CALLBACK _callbackDelegate;

    private const string REGISTRY_PATH = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System";

    private const string VALUE_NAME = "ConsentPromptBehaviorAdmin";

    private readonly Thread _monitorThread;

    private readonly CancellationToken _token;

    private static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));

    private const int KEY_QUERY_VALUE = 0x0001;

    private const int KEY_NOTIFY = 0x0010;

    private const int REG_NOTIFY_CHANGE_LAST_SET = 0x00000004;


    private IntPtr _registrationHandle = IntPtr.Zero;

    /// <summary>
    /// Set by the monitor thread and cleared through Interlocked.Exchange, so only one of Dispose
    /// or the thread's finally block closes it.
    /// </summary>
    private IntPtr _registryKeyHandle = IntPtr.Zero;

    /// <summary>
    /// Guards against a second thread start and is read with Volatile in the loop, so the write
    /// made by Dispose is seen.
    /// </summary>
    private bool _isRunning = false;


    public event Action? UACChanged;

    public WscService(Action securityChangeAction, CancellationToken token)
    {
        _callbackDelegate = new WscMethods.WSC_SECURITY_NOTIFICATION_CALLBACK(securityChangeAction);
        _token = token;
        _monitorThread = new Thread(MonitorRegistry)
        {
            IsBackground = true
        };
    }

    /// <summary>
    /// An integer 0 maps to POOR, any other integer maps to GOOD, and a non-integer value maps to
    /// NOTMONITORED; a missing key or value throws.
    /// </summary>
    public static WSC_SECURITY_PROVIDER_HEALTH GetConsentPromptBehaviorAdminValue()
    {
        using var key = Registry.LocalMachine.OpenSubKey(REGISTRY_PATH, false)
                        ?? throw new InvalidOperationException($"Failed open 'SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Policies\\System'");

        object value = key.GetValue(VALUE_NAME) ?? throw new InvalidOperationException("Failed reading value from 'ConsentPromptBehaviorAdmin'");

        if (value is int intValue)
        {
            return intValue == 0 ? WSC_SECURITY_PROVIDER_HEALTH.POOR : WSC_SECURITY_PROVIDER_HEALTH.GOOD;
        }

        return WSC_SECURITY_PROVIDER_HEALTH.NOTMONITORED;
    }

    private void OpenRegistryKey()
    {
        // RegNotifyChangeKeyValue needs a handle opened with KEY_NOTIFY, so that right is
        // requested along with query access.
        int openResult = KernelMethods.RegOpenKeyEx(HKEY_LOCAL_MACHINE, REGISTRY_PATH, 0, KEY_QUERY_VALUE | KEY_NOTIFY, out _registryKeyHandle);

        if (openResult != 0)
        {
            throw new InvalidOperationException("Unable to open registry key, error code: " + openResult);
        }
    }

    private void CloseRegistryKey()
    {
        IntPtr handle = Interlocked.Exchange(ref _registryKeyHandle, IntPtr.Zero);
        if (handle != IntPtr.Zero)
        {
            KernelMethods.RegCloseKey(handle);
        }
    }

    private void Monitor()
    {
        if (_registryKeyHandle == IntPtr.Zero)
        {
            throw new InvalidOperationException("Reigstry handle is zero");
        }

        // Each pass blocks synchronously until a value under the key or its subkeys changes,
        // including values other than ConsentPromptBehaviorAdmin, and then raises UACChanged. The
        // loop condition is checked again only after a notification returns.
        while (!_token.IsCancellationRequested && Volatile.Read(ref _isRunning))
        {
            int notifyResult = KernelMethods.RegNotifyChangeKeyValue(_registryKeyHandle, true, REG_NOTIFY_CHANGE_LAST_SET, IntPtr.Zero, false);

            if (notifyResult == 0)
            {
                UACChanged?.Invoke();
            }
        }
    }


    /// <summary>
    /// Thread entry point: any exception ends monitoring without being reported, and the finally
    /// block still closes the key handle however the loop exits.
    /// </summary>
    private void MonitorRegistry()
    {
        try
        {
            OpenRegistryKey();
            Monitor();
        }
        catch (Exception)
        {
            return;
        }
        finally
        {
            CloseRegistryKey();
        }
    }

    public static WSC_SECURITY_PROVIDER_HEALTH GetHealthByProvider(WSC_SECURITY_PROVIDER provider)
    {
        if (WscMethods.WscGetSecurityProviderHealth(provider, out WSC_SECURITY_PROVIDER_HEALTH health) != 0)
        {
            throw new WSCException(Marshal.GetLastWin32Error(), "GetHealthByProvider", $"Could not fetch health of provider '{provider}'");
        }

        return health;
    }

    public void RegisterCallback()
    {
        if (_callbackDelegate is null)
        {
            throw new InvalidOperationException("Use WscService(Action securityChangeAction) contructor for registration");
        }

        if (WscMethods.WscRegisterForChanges(IntPtr.Zero, out _registrationHandle, _callbackDelegate, IntPtr.Zero) != 0)
        {
            throw new WSCException(Marshal.GetLastWin32Error(), "RegisterCallback", "Could not register callback");
        }
    }

    public void UnregisterCallback()
    {
        // A zero handle means nothing is registered, so repeated calls, or Dispose without a prior
        // registration, do nothing.
        if (_registrationHandle == IntPtr.Zero)
        {
            return;
        }

        if (WscMethods.WscUnRegisterChanges(_registrationHandle) != 0)
        {
            throw new WSCException(Marshal.GetLastWin32Error(), "UnregisterCallback", "Could not unregister callback");
        }

        // The handle is cleared only after a successful unregister, so a failed call leaves it in
        // place for another attempt.
        _registrationHandle = IntPtr.Zero;
    }


    public void RegisterUACChanges()
    {
        // Returns early when monitoring is already on, so a second call does not start the thread
        // again.
        if (_isRunning)
        {
            return;
        }

        _isRunning = true;
        _monitorThread.Start();
    }

    public void Dispose()
    {
        _monitorThread.Interrupt();
        Volatile.Write(ref _isRunning, false);
        CloseRegistryKey();
        UnregisterCallback();
    }
}
