/*
 * Runs one connection through the native library bound as ovpn4.dll on Windows. Initialize works
 * out where that file should be and copies RootFile there when it is missing. Connect marshals the
 * connection's config to unmanaged memory, initializes OpenSSL, registers the log, info and state
 * callbacks, and calls the native connect, which returns only once the session is over. Status
 * changes go through OnStatusChanged, which also stops the timeout timer. The timer callback runs
 * on a timer thread while Connect is still waiting, and ManualOverride decides whether Connect or
 * Close raises the final event.
 */
using Microsoft.Extensions.Logging;

using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Models;

using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Workaround.VpnConnectors;

#pragma warning disable CA2163
#pragma warning disable CA1806
#pragma warning disable CS8625

[SupportedOSPlatform("Windows")]
internal class VpnConnector4 : BaseConnector, IConnector, IDisposable
{
    /// <summary>
    /// Every DllImport below binds by this bare name, and Initialize creates the file at _needFile
    /// by copying RootFile.
    /// </summary>
    private const string REQUIRED_DLL_NAME = "ovpn4.dll";
    /// <summary>
    /// Combined with Program Files in InitalizeReleasePath, or with the current directory when
    /// IsPortable is set.
    /// </summary>
    private const string REQUIRED_DLL_PATH = @"Solvelia VPN Client\Service\ovpn4.dll";

    /// <summary>
    /// The delegates are kept in fields so they stay reachable while the native library holds
    /// pointers to them after registration.
    /// </summary>
    private BaseConnector.LogCallback LogDelegate;
    private BaseConnector.VpnInfoCallback VpnInfoDelegate;
    private BaseConnector.StateCallback ConnectionStateDelegate;

    /// <summary>
    /// This struct of function pointers goes to ovpn_client_connect, and it is nulled at the start
    /// of each Connect and in Dispose.
    /// </summary>
    private BaseConnector.VpnClientFunctions? _ovpnClientFunctions;

    [DllImport(REQUIRED_DLL_NAME, EntryPoint = "InitOpenSSL", CallingConvention = CallingConvention.Cdecl)]
    private static extern void InitOpenSSL();

    [DllImport(REQUIRED_DLL_NAME, EntryPoint = "ovpn_client_connect", CallingConvention = CallingConvention.Cdecl)]
    private static extern int VpnConnect(IntPtr ptrValue, BaseConnector.VpnClientFunctions clientFunctions);

    [DllImport(REQUIRED_DLL_NAME, EntryPoint = "ovpn_client_disconnect", CallingConvention = CallingConvention.Cdecl)]
    private static extern int VpnDisconnect();

    [DllImport(REQUIRED_DLL_NAME, EntryPoint = "WindowsTunOpen", CallingConvention = CallingConvention.Cdecl)]
    private static extern int WindowsTunOpen(IntPtr config, IntPtr context);

    [DllImport(REQUIRED_DLL_NAME, EntryPoint = "WindowsTunClose", CallingConvention = CallingConvention.Cdecl)]
    private static extern int WindowsTunClose(IntPtr context);

    [DllImport(REQUIRED_DLL_NAME, EntryPoint = "msg_set_handler", CallingConvention = CallingConvention.Cdecl)]
    private static extern void RegisterLogger(BaseConnector.LogCallback logCallback);

    [DllImport(REQUIRED_DLL_NAME, EntryPoint = "RegisterVpnInfoCallback", CallingConvention = CallingConvention.Cdecl)]
    private static extern void RegisterVpnInfoCallback(BaseConnector.VpnInfoCallback vpnInfoCallback);

    [DllImport(REQUIRED_DLL_NAME, EntryPoint = "RegisterConnectionStatusCallback", CallingConvention = CallingConvention.Cdecl)]
    private static extern void RegisterConnectionStatusCallback(BaseConnector.StateCallback stateCallback);

    /// <summary>
    /// Holds the marshaled config; it is freed and zeroed after the native connect returns and
    /// again in Dispose.
    /// </summary>
    private UnmanagedConfig _unmanagedConfig = new UnmanagedConfig();
    /// <summary>
    /// Full path where ovpn4.dll has to sit; it stays empty until a path initializer runs.
    /// </summary>
    private string _needFile = string.Empty;

    public event Action<IConnector, Connection>? ConnectionConnectedEvent;
    public event Action<IConnector, Connection>? ConnectionConnectingEvent;
    public event Action<IConnector, Connection>? ConnectionDisconnectedEvent;
    public event Action<IConnector, Connection>? ConnectionFailedEvent;

    public VpnConnector4(Connection connectionInfo, Action<LoggingArgs> logDataAdded, bool isPortable)
        : base(connectionInfo, logDataAdded, isPortable)
    { }

    /// <summary>
    /// In the debug layout, both the source library and ovpn4.dll sit next to the executing
    /// assembly.
    /// </summary>
    protected override void InitalizeDebugPath()
    {
        var currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? String.Empty;
        RootFile = Path.Combine(currentPath, SSL_DLL_NAME);
        _needFile = Path.Combine(currentPath, REQUIRED_DLL_NAME);
    }

    protected override void InitalizeReleasePath()
    {
        RootFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), SSL_DLL_PATH);
        _needFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), REQUIRED_DLL_PATH);
    }

    /// <summary>
    /// Portable mode sets _needFile before the base path selection runs.
    /// </summary>
    protected override void InitializeContionialPath()
    {
        if (IsPortable)
            _needFile = Path.Combine(Environment.CurrentDirectory, REQUIRED_DLL_PATH);

        base.InitializeContionialPath();
    }

    /// <summary>
    /// A path setup failure is logged rather than thrown, and Initialize still goes on to its
    /// File.Exists check.
    /// </summary>
    private void InitializePath()
    {
        try
        {
            InitializeContionialPath();
        }
        catch (Exception exception)
        {
            LogError($"Exception occured while initializing {REQUIRED_DLL_NAME}, exception: '{exception.Message}'");
        }
    }

    /// <summary>
    /// Raises exactly one final event: Disconnected when the status is Disconnected, and otherwise
    /// Failed, even when the status is still Connected or Connecting.
    /// </summary>
    private void InvokeEvents()
    {
        if (Connection.Status == SSLVPN.Enumerations.Connection.ConnectionStatus.Disconnected)
        {
            ConnectionDisconnectedEvent?.Invoke(this, Connection);
            return;
        }

        ConnectionFailedEvent?.Invoke(this, Connection);
    }

    /// <summary>
    /// Every change first stops the timeout timer. Connected and Connecting just store the status.
    /// Disconnected stores it without a native call. Any other status, such as Failed or
    /// OptionsValidationFailed, also tells the native library to disconnect.
    /// </summary>
    protected override void OnStatusChanged(SSLVPN.Enumerations.Connection.ConnectionStatus status)
    {
        DisposeTimeouter();

        Connection.Status = status;

        if (status is SSLVPN.Enumerations.Connection.ConnectionStatus.Connected or SSLVPN.Enumerations.Connection.ConnectionStatus.Connecting)
            return;

        if (status != SSLVPN.Enumerations.Connection.ConnectionStatus.Disconnected)
            VpnDisconnect();
    }

    protected override void OnConnecting()
    {
        // Returning early here means a repeated Connecting report neither escapes the password
        // again nor restarts the timer.
        if (Connection.Status is SSLVPN.Enumerations.Connection.ConnectionStatus.Connecting)
            return;

        Connection.EscapePassword();

        OnStatusChanged(SSLVPN.Enumerations.Connection.ConnectionStatus.Connecting);

        // The timer is started only after OnStatusChanged, because that call disposes any running
        // timer.
        StartTimeouter(TimeouterCallback, null);
        ConnectionConnectingEvent?.Invoke(this, Connection);
    }

    protected override void OnConnected()
    {
        OnStatusChanged(SSLVPN.Enumerations.Connection.ConnectionStatus.Connected);
        ConnectionConnectedEvent?.Invoke(this, Connection);
    }

    /// <summary>
    /// Runs on a timer thread, so it can run at the same time as Connect. It tells the native
    /// library to disconnect and sets Failed; Connect then frees the config and raises the Failed
    /// event once the native call returns.
    /// </summary>
    private void TimeouterCallback(object? state)
    {
        // Failed is set directly rather than through OnStatusChanged, so the native disconnect is
        // not issued a second time.
        DisposeTimeouter();
        VpnDisconnect();

        Connection.Status = SSLVPN.Enumerations.Connection.ConnectionStatus.Failed;
    }

    private static void PrepareConnection()
    {
        InitOpenSSL();
    }

    private void InitializeCallbacks()
    {
        LogDelegate = LogCallbackFunc;
        VpnInfoDelegate = VpnInfoCallbackFunc;
        ConnectionStateDelegate = StateCallbackFunc;

        RegisterLogger(LogDelegate);
        RegisterVpnInfoCallback(VpnInfoDelegate);
        RegisterConnectionStatusCallback(ConnectionStateDelegate);
    }

    public void Connect()
    {
        // After Close, Connect only records Disconnected and never touches the native library or
        // raises an event.
        if (ManualOverride)
        {
            OnStatusChanged(SSLVPN.Enumerations.Connection.ConnectionStatus.Disconnected);
            return;
        }

        _ovpnClientFunctions = null;

        LogStartingInfo();
        OnConnecting();

        // Fills ConfigPtr, which VpnConnect reads below.
        Connection.GetUnmanagedConfig(ref _unmanagedConfig);
        PrepareConnection();

        InitializeCallbacks();

        // TunOpen and TunClose are the P/Invoke wrappers of WindowsTunOpen and WindowsTunClose,
        // handed to the library in the same table as the managed callbacks.
        _ovpnClientFunctions = new BaseConnector.VpnClientFunctions()
        {
            StateChange = ConnectionStateCallbackFunc,
            UserInteract = UserInteractCallbackFunc,
            ExternalWebAuth = ExternalWebAuthCallbackFunc,
            TunOpen = WindowsTunOpen,
            TunClose = WindowsTunClose
        };

        // A return of -6 becomes OptionsValidationFailed, which through OnStatusChanged also
        // issues a disconnect. Other return codes leave whatever status the callbacks have set.
        if (VpnConnect(_unmanagedConfig.ConfigPtr, _ovpnClientFunctions.Value) == -6)
            OnStatusChanged(SSLVPN.Enumerations.Connection.ConnectionStatus.OptionsValidationFailed);

        // Freed only after VpnConnect returns, so the pointer stays valid for the whole native
        // call.
        _unmanagedConfig.FreeAndZeroMemory();

        // Close has already raised the final event in that case, so skipping it here stops the
        // event from being raised twice.
        if (!ManualOverride)
            InvokeEvents();
    }

    public void Close()
    {
        // Set first so that a Connect still waiting in the native call skips its own events when
        // it returns.
        ManualOverride = true;

        // With Disconnected, OnStatusChanged makes no native call, so the next line is the only
        // disconnect that Close issues.
        OnStatusChanged(SSLVPN.Enumerations.Connection.ConnectionStatus.Disconnected);
        VpnDisconnect();
        InvokeEvents();
    }

    /// <summary>
    /// Returns false when RootFile is missing or the copy fails. An existing file at _needFile is
    /// kept, not replaced.
    /// </summary>
    public bool Initialize()
    {
        InitializePath();

        if (!File.Exists(RootFile))
        {
            LogError($"Error occured during initialization of '{Connection.Name}', reason: Couldn't find '{RootFile}'");
            return false;
        }

        try
        {
            if (!File.Exists(_needFile))
                File.Copy(RootFile, _needFile);

            return true;
        }
        catch (Exception exception)
        {
            LogError($"Something went wrong while initializing {nameof(VpnConnector4)}, exception: '{exception.Message}'");
            return false;
        }
    }

    /// <summary>
    /// The callback table is cleared on both paths. The unmanaged config is freed only when
    /// disposing is true, and a failure there is logged, not thrown.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        _ovpnClientFunctions = null;

        if (!disposing)
        {
            base.Dispose(disposing);
            return;
        }

        try
        {
            _unmanagedConfig?.FreeAndZeroMemory();
        }
        catch (Exception ex)
        {
            LogError($"Error while freeing unmanaged config during dispose: {ex.Message}");
        }

        base.Dispose(disposing);
    }
}
