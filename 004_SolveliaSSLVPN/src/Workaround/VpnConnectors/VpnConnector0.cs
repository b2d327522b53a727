/*
 * Runs one session through the native ovpn.dll. Initialize resolves the library path and checks
 * that the file exists. Connect marshals the connection's config into unmanaged memory, registers
 * the callbacks and calls the native connect entry point; after that call returns, it frees the
 * config and raises a final event. While the native call runs, its state callbacks pass through
 * the base-class mapping into OnConnecting, OnConnected and OnStatusChanged, which update
 * Connection.Status and raise the public events. Close sets ManualOverride, so a Connect that is
 * still running skips its own final event.
 */
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Structs;

namespace Solvelia.SSLVPN.Workaround.VpnConnectors;

[SupportedOSPlatform("Windows")]
#pragma warning disable CA1401 // P/Invokes should not be visible
internal class VpnConnector0 : BaseConnector, IConnector
#pragma warning restore CA1401 // P/Invokes should not be visible
{
    #region BaseConnector

    #region Fields

    /// <summary>
    /// Filled by Connection.GetUnmanagedConfig in Connect, then zeroed and freed once VpnConnect
    /// returns, or on explicit Dispose.
    /// </summary>
    private UnmanagedConfig _unmanagedConfig = new();

    #region OVPN Delegates

    /// <summary>
    /// The delegates are kept in fields so the garbage collector can't collect them while the
    /// native library holds the pointers it received at registration.
    /// </summary>
    private LogCallback? LogDelegate;
    private VpnInfoCallback? VpnInfoDelegate;
    private StateCallback? ConnectionStateDelegate;
    #endregion OVPN Delegates

    #endregion Fields

    #region Constructor

    public VpnConnector0(Models.Connection connectionInfo, Action<LoggingArgs> logDataAdded, bool isPortable)
        : base(connectionInfo, logDataAdded, isPortable)
    {
    }
    #endregion Constructor

    #region Events

    /// <summary>
    /// The connected and connecting events come from OnConnected and OnConnecting; the disconnected
    /// and failed events come only from InvokeEvents, after Connect or Close.
    /// </summary>
    public event Action<IConnector, Models.Connection>? ConnectionConnectedEvent;

    public event Action<IConnector, Models.Connection>? ConnectionConnectingEvent;

    public event Action<IConnector, Models.Connection>? ConnectionDisconnectedEvent;

    public event Action<IConnector, Models.Connection>? ConnectionFailedEvent;

    #region Path-Initialization

    /// <summary>
    ///     In Debug Mode, the libovpn.dll is located in the debug folder
    ///     This is only used for testing purposes and ensures that we don't need to copy the file each time we build the dll
    /// </summary>
    protected override void InitalizeDebugPath()
    {
        // This is empty when no directory can be determined, and Path.Combine then leaves RootFile
        // as just the DLL name.
        var androidPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty;

        RootFile = Path.Combine(androidPath, SSL_DLL_NAME);
    }

    /// <summary>
    ///     Called on Release Mode, the libovpn.dll is located in the release folder
    /// </summary>
    protected override void InitalizeReleasePath()
    {
        // InitializeContionialPath reaches this only when not portable, and calls to it are
        // compiled only when RELEASE is defined.
        RootFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), SSL_DLL_PATH);
    }

    #endregion
    /// <summary>
    ///     Setup path to lib
    /// </summary>
    /// <returns></returns>
    private void InitializePath()
    {
        // A failure here is only logged, and RootFile keeps its previous value; Initialize then
        // reports the problem through its File.Exists check.
        try
        {
            InitializeContionialPath();
        }
        catch (Exception ex)
        {
            LogError($"Exception occured while initializing ovpn.dll, exception: '{ex.Message}'");
        }
    }

    /// <summary>
    ///     Triggers event based on current connection status
    /// </summary>
    private void InvokeEvents()
    {
        // A status still Connecting means the native call ended without a result, so it is turned
        // into Failed; Disconnected raises the disconnected event, and any other status raises the
        // failed event.
        switch (Connection.Status)
        {
            case Enumerations.Connection.ConnectionStatus.Connecting:
                Connection.Status = Enumerations.Connection.ConnectionStatus.Failed;

                ConnectionFailedEvent?.Invoke(this, Connection);
                break;
            case Enumerations.Connection.ConnectionStatus.Disconnected:
                ConnectionDisconnectedEvent?.Invoke(this, Connection);
                break;
            default:
                ConnectionFailedEvent?.Invoke(this, Connection);
                break;
        }
    }

    protected override void OnStatusChanged(Enumerations.Connection.ConnectionStatus status)
    {
        // Every status change ends the connect timeout, so the timer runs only from OnConnecting
        // until the next reported status.
        DisposeTimeouter();

        Connection.Status = status;

        switch (status)
        {
            case Enumerations.Connection.ConnectionStatus.Connected:
            case Enumerations.Connection.ConnectionStatus.Connecting:
                return;

            default:
                // Statuses other than Connected, Connecting and Disconnected stop the native
                // client, for example AuthFailed from the state callback or
                // OptionsValidationFailed after a -6 result.
                if (status != Enumerations.Connection.ConnectionStatus.Disconnected)
                {
                    VpnDisconnect();
                }

                break;
        }
    }

    protected override void OnConnecting()
    {
        // Connect calls this before the native call starts, so the later connecting states
        // reported by the callbacks are ignored here and the timer and event start only once.
        if (Connection.Status is Enumerations.Connection.ConnectionStatus.Connecting)
        {
            return;
        }

        // In Connect this runs before GetUnmanagedConfig, so the marshalled config sees the
        // escaped password.
        Connection.EscapePassword();

        OnStatusChanged(Enumerations.Connection.ConnectionStatus.Connecting);

        // The timer must start after the status change, because OnStatusChanged disposes the
        // timer; in the reverse order it would be disposed at once.
        StartTimeouter(TimeouterCallback);

        ConnectionConnectingEvent?.Invoke(this, Connection);
    }

    protected override void OnConnected()
    {
        OnStatusChanged(Enumerations.Connection.ConnectionStatus.Connected);

        ConnectionConnectedEvent?.Invoke(this, Connection);
    }
    #endregion Events

    #region ovpn.dll methods

    /// <summary>
    /// This fires once, CONNECT_TIMEOUT seconds (120 s) after OnConnecting, unless a status change
    /// disposed the timer first.
    /// </summary>
    private void TimeouterCallback(object? state)
    {
        // Runs on a timer thread while VpnConnect may still use the config, so Connect frees it
        // once the native call returns.
        OnStatusChanged(Enumerations.Connection.ConnectionStatus.Failed);

        VpnDisconnect();
    }

    #region External API Endpoints (For Software)

    /// <summary>
    ///     Setup
    /// </summary>
    private static void PrepareConnection()
    {
        InitOpenSSL();
    }

    /// <summary>
    ///     Setup Callback Delegates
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
    #endregion

    #endregion ovpn.dll methods

    #region Interface

    /// <summary>
    ///     Connect to vpn
    /// </summary>
    public void Connect()
    {
        // Case: Discconnect clicked, while connecting
        if (ManualOverride)
        {
            // A Close that came before this call wins: the status becomes Disconnected and nothing
            // native is started.
            OnStatusChanged(Enumerations.Connection.ConnectionStatus.Disconnected);
            return;
        }

        _ovpnClientFunctions = null;
        LogStartingInfo();
        OnConnecting();
        // Whatever VpnConnect returns, the config filled here is zeroed and freed below.
        Connection.GetUnmanagedConfig(ref _unmanagedConfig);

        PrepareConnection();
        InitializeCallbacks();

        // The struct stays in a field during the native call, so the five delegates it holds stay
        // referenced while the library calls them.
        _ovpnClientFunctions = new()
        {
            StateChange = ConnectionStateCallbackFunc,
            UserInteract = UserInteractCallbackFunc,
            ExternalWebAuth = ExternalWebAuthCallbackFunc,
            TunOpen = WindowsTunOpen,
            TunClose = WindowsTunClose,
        };

        // While this runs, the library reports progress through the registered callbacks, which
        // drive OnConnecting, OnConnected and OnStatusChanged.
        var connectionResult = VpnConnect(_unmanagedConfig.ConfigPtr, _ovpnClientFunctions.Value);

        switch (connectionResult)
        {
            // -6 is the only result handled here, and it maps to OptionsValidationFailed; other
            // results leave the status that the callbacks set.
            case -6:
                OnStatusChanged(Enumerations.Connection.ConnectionStatus.OptionsValidationFailed);
            break;
        }

        _unmanagedConfig.FreeAndZeroMemory();

        // After Close, Close has already raised the final event, so returning here avoids a second
        // one.
        if (ManualOverride)
        {
            return;
        }

        InvokeEvents();
    }

    /// <summary>
    ///     Disconnect from vpn
    /// </summary>
    public void Close()
    {
        // This is set first, so a Connect that is still running, or one started later, skips its
        // own final event.
        ManualOverride = true;

        OnStatusChanged(Enumerations.Connection.ConnectionStatus.Disconnected);

        VpnDisconnect();

        InvokeEvents();
    }

    /// <summary>
    ///     Setup OpenVPN Profile
    /// </summary>
    public bool Initialize()
    {
        InitializePath();

        // return call if rootlib is not found
        if (!File.Exists(RootFile))
        {
            // If a path exception left RootFile empty, File.Exists is false and this branch
            // reports it.
            LogError($"Error occured during initialization of '{Connection.Name}', reason: Couldn't find '{RootFile}'");
            return false;
        }

        return true;
    }

    protected override void Dispose(bool disposing)
    {
        // The callback struct is dropped on both the explicit and the finalizer path.
        _ovpnClientFunctions = default;
        // On the finalizer path only the base runs, so the unmanaged config is freed only by an
        // explicit Dispose.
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
            LogError("Error while freeing unmanaged config during dispose: " + ex.Message);
        }
        base.Dispose(disposing);
    }

    #endregion Interface

    /// <summary>
    ///     Callback functions to invoke context of importing DLL<br/>
    ///     <see href="https://learn.microsoft.com/en-us/dotnet/standard/native-interop/cross-platform#delegates">reference</see>
    /// </summary>
    private VpnClientFunctions? _ovpnClientFunctions;

#endregion BaseConnector

#region DLL CALLS

#region External API Endpoints (For dll)

        /// <summary>
        ///     import for OpenVPN lib (master)
        /// </summary>
        [DllImport("ovpn.dll", EntryPoint = "InitOpenSSL", CallingConvention = CallingConvention.Cdecl)]
        private static extern void InitOpenSSL();

        /// <summary>
        ///     import for OpenVPN lib (master)
        /// </summary>
        [DllImport("ovpn.dll", EntryPoint = CONNECT_ENTRY_POINT, CallingConvention = CallingConvention.Cdecl)]
        private static extern int VpnConnect(IntPtr ptrValue, VpnClientFunctions clientFunctions);

        /// <summary>
        ///     import for OpenVPN lib (master)
        /// </summary>
        [DllImport("ovpn.dll", EntryPoint = DISCONNECT_ENTRY_POINT, CallingConvention = CallingConvention.Cdecl)]
        private static extern int VpnDisconnect();


        /// <summary>
        ///     import for OpenVPN lib (master)
        /// </summary>
        [DllImport("ovpn.dll", EntryPoint = "WindowsTunOpen", CallingConvention = CallingConvention.Cdecl)]
        private static extern int WindowsTunOpen(IntPtr config, IntPtr context);

        /// <summary>
        ///     import for OpenVPN lib (master)
        /// </summary>
        [DllImport("ovpn.dll", EntryPoint = "WindowsTunClose", CallingConvention = CallingConvention.Cdecl)]
        private static extern int WindowsTunClose(IntPtr context);

        /// <summary>
        /// The three registration imports receive the delegate fields set in InitializeCallbacks,
        /// which keep those delegates referenced.
        /// </summary>
        [DllImport("ovpn.dll", EntryPoint = LOG_ENTRY_POINT, CallingConvention = CallingConvention.Cdecl)]
        private static extern void RegisterLogger(LogCallback logCallback);

        [DllImport("ovpn.dll", EntryPoint = "RegisterVpnInfoCallback", CallingConvention = CallingConvention.Cdecl)]
        private static extern void RegisterVpnInfoCallback(VpnInfoCallback vpnInfoCallback);

        [DllImport("ovpn.dll", EntryPoint = "RegisterConnectionStatusCallback", CallingConvention = CallingConvention.Cdecl)]
        private static extern void RegisterConnectionStatusCallback(StateCallback stateCallback);

#endregion External API Endpoints (For dll)

#endregion DLL CALLS
}
