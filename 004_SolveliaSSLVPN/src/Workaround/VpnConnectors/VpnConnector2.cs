/*
 * Runs one VPN session through a native library loaded as ovpn2.dll, a copy of the SSL library at
 * RootFile that Initialize makes when the copy is absent. Connect sets Connecting and arms a
 * timeout. It then builds the unmanaged config, registers log, info and state callbacks and calls
 * the native connect. When that call returns, Connect frees the config and raises either a
 * Disconnected or a Failed event. Every status change here passes through OnStatusChanged, which
 * cancels the timeout and, for end states other than Disconnected, asks the library to disconnect.
 * Close sets ManualOverride so that Close, not Connect, reports the end of the session.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.Workaround.VpnConnectors;

[SupportedOSPlatform("Windows")]
internal class VpnConnector2 : BaseConnector, IConnector
{
    private const string REQUIRED_DLL_NAME = "ovpn2.dll";
    /// <summary>
    /// Location of the copy, relative to Program Files in release builds or to the current working
    /// directory when the client runs portable.
    /// </summary>
    private const string REQUIRED_DLL_PATH = @"Solvelia VPN Client\Service\ovpn2.dll";

    #region DLLStuff

    [DllImport(REQUIRED_DLL_NAME, EntryPoint = "InitOpenSSL", CallingConvention = CallingConvention.Cdecl)]
    private static extern void InitOpenSSL();

    [DllImport(REQUIRED_DLL_NAME, EntryPoint = "ovpn_client_connect", CallingConvention = CallingConvention.Cdecl)]
    private static extern int VpnConnect(IntPtr ptrValue, VpnClientFunctions clientFunctions);

    [DllImport(REQUIRED_DLL_NAME, EntryPoint = "ovpn_client_disconnect", CallingConvention = CallingConvention.Cdecl)]
    private static extern int VpnDisconnect();

    /// <summary>
    /// These two are never called from managed code here. Connect passes them back to the library
    /// as delegates inside VpnClientFunctions.
    /// </summary>
    [DllImport(REQUIRED_DLL_NAME, EntryPoint = "WindowsTunOpen", CallingConvention = CallingConvention.Cdecl)]
    private static extern int WindowsTunOpen(IntPtr config, IntPtr context);

    [DllImport(REQUIRED_DLL_NAME, EntryPoint = "WindowsTunClose", CallingConvention = CallingConvention.Cdecl)]
    private static extern int WindowsTunClose(IntPtr context);

    [DllImport(REQUIRED_DLL_NAME, EntryPoint = "msg_set_handler", CallingConvention = CallingConvention.Cdecl)]
    private static extern void RegisterLogger(LogCallback logCallback);

    [DllImport(REQUIRED_DLL_NAME, EntryPoint = "RegisterVpnInfoCallback", CallingConvention = CallingConvention.Cdecl)]
    private static extern void RegisterVpnInfoCallback(VpnInfoCallback vpnInfoCallback);

    [DllImport(REQUIRED_DLL_NAME, EntryPoint = "RegisterConnectionStatusCallback", CallingConvention = CallingConvention.Cdecl)]
    private static extern void RegisterConnectionStatusCallback(StateCallback stateCallback);

    #endregion

    #region Callbacks

    /// <summary>
    /// Kept in fields so the delegates handed to native code stay alive with this instance. A
    /// delegate that is only referenced from native code can be garbage collected.
    /// </summary>
    private LogCallback LogDelegate;
    private VpnInfoCallback VpnInfoDelegate;
    private StateCallback ConnectionStateDelegate;

    #endregion

    private UnmanagedConfig _unmanagedConfig = new();
    private string _needFile = string.Empty;
    /// <summary>
    /// A nullable struct that holds the callback table for the running native connect. It keeps the
    /// delegates reachable until the call returns.
    /// </summary>
    private VpnClientFunctions? _ovpnClientFunctions;

    public event Action<IConnector, SSLVPN.Models.Connection>? ConnectionConnectedEvent;

    public event Action<IConnector, SSLVPN.Models.Connection>? ConnectionConnectingEvent;

    public event Action<IConnector, SSLVPN.Models.Connection>? ConnectionDisconnectedEvent;

    public event Action<IConnector, SSLVPN.Models.Connection>? ConnectionFailedEvent;

    public VpnConnector2(SSLVPN.Models.Connection connectionInfo, Action<LoggingArgs> logDataAdded, bool isPortable) : base(connectionInfo, logDataAdded, isPortable)
    {
    }

    /// <summary>
    /// Debug layout: the SSL library and the ovpn2.dll copy both sit next to the executing
    /// assembly. If that directory cannot be found, an empty string leaves both paths relative to
    /// the working directory.
    /// </summary>
    protected override void InitalizeDebugPath()
    {
        var currentDir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) ?? string.Empty;

        RootFile = Path.Combine(currentDir, SSL_DLL_NAME);
        _needFile = Path.Combine(currentDir, REQUIRED_DLL_NAME);
    }

    /// <summary>
    /// Release layout: both paths resolve under the Program Files folder, and the copy goes in the
    /// client's Service subfolder.
    /// </summary>
    protected override void InitalizeReleasePath()
    {
        RootFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), SSL_DLL_PATH);
        _needFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), REQUIRED_DLL_PATH);
    }

    protected override void InitializeContionialPath()
    {
        if (IsPortable)
            _needFile = Path.Combine(Environment.CurrentDirectory, REQUIRED_DLL_PATH);

        base.InitializeContionialPath();
    }

    private void InitializePath()
    {
        try
        {
            InitializeContionialPath();
        }
        catch (Exception ex)
        {
            LogError($"Exception occured while initializing ovpn2.dll, exception: '{ex.Message}'");
        }
    }

    private void InvokeEvents()
    {
        if (Connection.Status == SSLVPN.Enumerations.Connection.ConnectionStatus.Disconnected)
        {
            ConnectionDisconnectedEvent?.Invoke(this, Connection);
        }
        else
        {
            ConnectionFailedEvent?.Invoke(this, Connection);
        }
    }

    /// <summary>
    /// Cancels any pending timeout before storing the status, so every change, including Connected,
    /// stops the timer from firing later.
    /// </summary>
    protected override void OnStatusChanged(SSLVPN.Enumerations.Connection.ConnectionStatus status)
    {
        DisposeTimeouter();
        Connection.Status = status;
        if (status == SSLVPN.Enumerations.Connection.ConnectionStatus.Connected ||
            status == SSLVPN.Enumerations.Connection.ConnectionStatus.Connecting)
            return;

        // Only end states other than Disconnected reach the native disconnect here. Close issues
        // its own VpnDisconnect after setting Disconnected.
        if (status != SSLVPN.Enumerations.Connection.ConnectionStatus.Disconnected)
            VpnDisconnect();
    }

    protected override void OnConnecting()
    {
        if (Connection.Status == SSLVPN.Enumerations.Connection.ConnectionStatus.Connecting)
            return;

        Connection.EscapePassword();
        OnStatusChanged(SSLVPN.Enumerations.Connection.ConnectionStatus.Connecting);
        // Started after the status change, because OnStatusChanged would dispose a timer that
        // already existed.
        StartTimeouter(TimeouterCallback, null);
        ConnectionConnectingEvent?.Invoke(this, Connection);
    }

    protected override void OnConnected()
    {
        OnStatusChanged(SSLVPN.Enumerations.Connection.ConnectionStatus.Connected);
        ConnectionConnectedEvent?.Invoke(this, Connection);
    }

    private void TimeouterCallback(object? state)
    {
        DisposeTimeouter();
        // Sets Failed through OnStatusChanged, which issues VpnDisconnect. Connect then frees the
        // config and raises the Failed event once the native call returns.
        OnStatusChanged(SSLVPN.Enumerations.Connection.ConnectionStatus.Failed);
    }

    private static void PrepareConnection()
    {
        InitOpenSSL();
    }

    /// <summary>
    /// Replaces the delegate fields on every connect, then registers each handler with the library
    /// before VpnConnect is called.
    /// </summary>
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
        // ManualOverride left set by Close turns a later Connect into a bare status change to
        // Disconnected.
        if (ManualOverride)
        {
            OnStatusChanged(SSLVPN.Enumerations.Connection.ConnectionStatus.Disconnected);
            return;
        }

        _ovpnClientFunctions = null;
        
        LogStartingInfo();
        OnConnecting();
        Connection.GetUnmanagedConfig(ref _unmanagedConfig);
        PrepareConnection();
        InitializeCallbacks();
        _ovpnClientFunctions = new VpnClientFunctions()
        {
            StateChange = ConnectionStateCallbackFunc,
            UserInteract = UserInteractCallbackFunc,
            ExternalWebAuth = ExternalWebAuthCallbackFunc,
            TunOpen = WindowsTunOpen,
            TunClose = WindowsTunClose
        };

        // Example: a result of -6 becomes OptionsValidationFailed, which triggers VpnDisconnect,
        // and the failed event follows. Other results keep whatever status the callbacks or the
        // timeout set.
        int rt = VpnConnect(_unmanagedConfig.ConfigPtr, _ovpnClientFunctions.Value);
        if (rt == -6)
            OnStatusChanged(SSLVPN.Enumerations.Connection.ConnectionStatus.OptionsValidationFailed);
        _unmanagedConfig.FreeAndZeroMemory();
        // Skipped once Close has set ManualOverride, because Close raises its own event.
        if (!ManualOverride)
            InvokeEvents();
    }

    /// <summary>
    /// Records Disconnected through OnStatusChanged, which also cancels the timeout, then stops the
    /// native session and raises the disconnected event.
    /// </summary>
    public void Close()
    {
        ManualOverride = true;
        OnStatusChanged(SSLVPN.Enumerations.Connection.ConnectionStatus.Disconnected);

        VpnDisconnect();

        InvokeEvents();
    }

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
            // The copy is made only when no file exists at _needFile, so an older copy stays in
            // place.
            if (!File.Exists(_needFile))
                File.Copy(RootFile, _needFile);

            return true;
        }
        catch (Exception ex)
        {
            LogError($"Something went wrong while initializing {nameof(VpnConnector2)}, exception: '{ex.Message}'");
            return false;
        }
    }

    protected override void Dispose(bool disposing)
    {
        _ovpnClientFunctions = null;
        
        // On the finalizer path only the base class is disposed. The unmanaged config is freed
        // only when disposing is true, and a failure is logged rather than thrown.
        if (!disposing)
        {
            base.Dispose(disposing);
            return;
        }

        // Clean up unmanaged resources
        try
        {
            _unmanagedConfig?.FreeAndZeroMemory();
        }
        catch (Exception ex)
        {
            LogError("Error while freeing unmanaged config during dispose: " + ex.Message);
        }
        base.Dispose(disposing);
    }
}
