namespace Solvelia.SSLVPN.Win32.Watchers;

using NativeMethods;

/// <summary>
/// Watches one key under HKEY_LOCAL_MACHINE on a background thread and raises RegistryChanged each
/// time a value under it is set.
/// </summary>
internal class RegistryWatcher : IRegistryWatcher
{
    public event Action? RegistryChanged;

    private const int KEY_QUERY_VALUE = 0x0001;
    private const int KEY_NOTIFY = 0x0010;
    private const int REG_NOTIFY_CHANGE_LAST_SET = 0x4;
    /// <summary>
    /// The predefined HKEY_LOCAL_MACHINE handle; unchecked keeps the sign-extended 32-bit value the
    /// API expects.
    /// </summary>
    private static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));

    private readonly Thread _thread;
    private IntPtr _registryKeyHandle;
    private bool _isRunning;
    private string _registryKey = string.Empty;

    /// <inheritdoc />
    public RegistryWatcher()
    {
        // A background thread so a blocked wait never keeps the process alive on exit.
        _thread = new Thread(MonitorRegistry) { IsBackground = true };
    }

    private void Monitor()
    {
        if (_registryKeyHandle == IntPtr.Zero)
        {
            throw new InvalidOperationException("Reigstry handle is zero");
        }

        // Each pass blocks until the next value change, so one event fires per notification; a
        // non-zero result ends the watch.
        while (_isRunning)
        {
            // Synchronous wait (no event handle, asynchronous false) on the key itself only, not
            // its subkeys.
            var result = KernelMethods.RegNotifyChangeKeyValue(_registryKeyHandle, false, REG_NOTIFY_CHANGE_LAST_SET, IntPtr.Zero, false);

            if (result != 0)
            {
                break;
            }

            RegistryChanged?.Invoke();
        }
    }

    private void OpenRegistryKey()
    {
        var result = KernelMethods.RegOpenKeyEx(
            HKEY_LOCAL_MACHINE,
            _registryKey,
            0,
            KEY_QUERY_VALUE | KEY_NOTIFY,
            out _registryKeyHandle);

        if (result != 0)
        {
            throw new InvalidOperationException($"Unable to open registry key, error code: {result}");
        }
    }

    private void CloseRegistryKey()
    {
        if (_registryKeyHandle == IntPtr.Zero)
        {
            return;
        }

        KernelMethods.RegCloseKey(_registryKeyHandle);
        _registryKeyHandle = IntPtr.Zero;
    }

    /// <summary>
    /// Thread body: open, watch until stopped, and always close the key, even when opening or
    /// watching throws.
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
            // ignore
        }
        finally
        {
            CloseRegistryKey();
        }
    }

    /// <inheritdoc />
    public void Watch(string key)
    {
        // A second call while running is ignored, keeping the first key; the thread can only be
        // started once.
        if (_isRunning)
        {
            return;
        }

        _registryKey = key;
        _isRunning = true;
        _thread.Start();
    }

    /// <inheritdoc />
    public void Dispose()
    {
        // Clears the flag first so the loop exits on the next pass.
        _isRunning = false;
        _thread.Interrupt();
    }
}
