/*
 * Runs a WireGuard connection on Windows through WireguardWrapper.dll. Connect checks
 * ManualOverride, then InternalConnect starts the timeout timer and rejects a missing config or a
 * local address already in use. It then marshals the config and passes it to WireguardConnect
 * together with four managed callbacks. The native side reports status, log lines, interface info
 * and cleanup results through those callbacks. Each handler sets Connection.Status and raises the
 * matching event. Failure, timeout and Close paths ask the library to disconnect by connection id.
 */
using Microsoft.Extensions.Logging;

using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Structs;
using Solvelia.SSLVPN.Utilities;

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
internal class WireguardVpnConnector : BaseConnector, IConnector, IDisposable
{
    /// <summary>
    /// Native status codes, as decoded in ConnectionStatusDelegate: 0 Disconnected, 1 Connected, 2
    /// Connecting, 3 Failed. Any other value is ignored.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void WireguardStatusCallback(int status);

    /// <summary>
    /// Log lines arrive as UTF-16 strings, and WireguardLogDelegate casts the level to the app's
    /// LogLevel.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void WireguardLogCallback(int logLevel, [MarshalAs(UnmanagedType.LPWStr)] string logLine);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void WireguardInfoCallback(VpnInfo info);

    /// <summary>
    /// Reports the teardown result: 0 means a clean disconnect, and any other value means failure.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void WireguardCleanupCompleteCallback(int status);

    [DllImport("WireguardWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WireguardConnect(
        nint configPtr,
        [MarshalAs(UnmanagedType.FunctionPtr)] WireguardStatusCallback statusCallback,
        [MarshalAs(UnmanagedType.FunctionPtr)] WireguardLogCallback logCallback,
        [MarshalAs(UnmanagedType.FunctionPtr)] WireguardInfoCallback infoCallback,
        [MarshalAs(UnmanagedType.FunctionPtr)] WireguardCleanupCompleteCallback cleanupCompleteCallback
    );

    /// <summary>
    /// Identifies the tunnel by the connection's Id, sent as a UTF-16 string.
    /// </summary>
    [DllImport("WireguardWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WireguardDisconnect([MarshalAs(UnmanagedType.LPWStr)] string guid);

    /// <summary>
    /// Replaced on each attempt. It is freed after WireguardConnect returns, on timeout, on an
    /// address conflict and on Close.
    /// </summary>
    private UnmanagedConfig _unmanagedConfig = new UnmanagedConfig();

    /// <summary>
    /// Held per instance so each connection's delegates outlive this call. The native wrapper keeps the function pointers
    /// and calls them after WireguardConnect returns.
    /// </summary>
    private WireguardStatusCallback? delegateWireguardStatus;
    private WireguardLogCallback? delegateWireguardLog;
    private WireguardInfoCallback? delegateWireguardInfo;
    private WireguardCleanupCompleteCallback? delegateWireguardCleanupComplete;

    public event Action<IConnector, Connection>? ConnectionConnectedEvent;
    public event Action<IConnector, Connection>? ConnectionConnectingEvent;
    public event Action<IConnector, Connection>? ConnectionDisconnectedEvent;
    public event Action<IConnector, Connection>? ConnectionFailedEvent;

    public WireguardVpnConnector(Connection connectionInfo, Action<LoggingArgs> logDataAdded, bool isPortable)
        : base(connectionInfo, logDataAdded, isPortable)
    { }

    protected override void InitalizeDebugPath()
    {
        var currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? String.Empty;
        RootFile = Path.Combine(currentPath, WG_DLL_NAME);
    }

    protected override void InitalizeReleasePath()
    {
        RootFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), WG_DLL_PATH);
    }

    /// <summary>
    /// Stops the timer so that a connection that succeeded is not later marked Failed by
    /// TimeouterCallback.
    /// </summary>
    protected override void OnConnected()
    {
        Connection.Status = SSLVPN.Enumerations.Connection.ConnectionStatus.Connected;
        DisposeTimeouter();

        ConnectionConnectedEvent?.Invoke(this, Connection);
    }

    /// <summary>
    /// Runs from InternalConnect and again whenever the library reports status 2, so StartTimeouter
    /// can be called more than once per attempt.
    /// </summary>
    protected override void OnConnecting()
    {
        Connection.Status = SSLVPN.Enumerations.Connection.ConnectionStatus.Connecting;

        StartTimeouter(TimeouterCallback, null);

        LogInfo($"'{Connection.Name}' is connecting");
        ConnectionConnectingEvent?.Invoke(this, Connection);
    }

    /// <summary>
    /// Only records the status, with no timer, logging or event work.
    /// </summary>
    protected override void OnStatusChanged(SSLVPN.Enumerations.Connection.ConnectionStatus status)
    {
        Connection.Status = status;
    }

    /// <summary>
    /// Used for a missing config and for native status 3; it tells the library to disconnect before
    /// raising Failed.
    /// </summary>
    private void OnFailed()
    {
        Connection.Status = SSLVPN.Enumerations.Connection.ConnectionStatus.Failed;
        WireguardDisconnect(Connection.Id);
        DisposeTimeouter();

        LogError($"Failed connecting '{Connection.Name}'");
        ConnectionFailedEvent?.Invoke(this, Connection);
    }

    private void OnDisconnected()
    {
        Connection.Status = SSLVPN.Enumerations.Connection.ConnectionStatus.Disconnected;
        DisposeTimeouter();

        LogInfo($"'{Connection.Name}' disconnected");
        ConnectionDisconnectedEvent?.Invoke(this, Connection);
    }

    /// <summary>
    /// Unlike OnFailed, this also frees the unmanaged config before disconnecting.
    /// </summary>
    private void IpAlreadyInuse()
    {
        Connection.Status = SSLVPN.Enumerations.Connection.ConnectionStatus.Failed;
        _unmanagedConfig.FreeAndZeroMemory();
        WireguardDisconnect(Connection.Id);
        DisposeTimeouter();

        LogError("Adding ip('s) failed or ip is allready in use");
        ConnectionFailedEvent?.Invoke(this, Connection);
    }

    private void OnCleanup(int status)
    {
        // For example, status 0 gives Disconnected and the Disconnected event, and status 5 gives
        // Failed and the Failed event.
        Connection.Status = status == 0 ? Enumerations.Connection.ConnectionStatus.Disconnected : Enumerations.Connection.ConnectionStatus.Failed;

        if (status == 0)
        {
            ConnectionDisconnectedEvent?.Invoke(this, Connection);
            return;
        }

        ConnectionFailedEvent?.Invoke(this, Connection);
    }

    private void WireguardCleanupCompleteDelegate(int status)
    {
        OnCleanup(status);
    }

    /// <summary>
    /// Levels other than Error and Warning, including unknown numbers, are logged as information.
    /// </summary>
    private void WireguardLogDelegate(int logLevel, string msg)
    {
        switch ((SSLVPN.Enumerations.LogLevel)logLevel)
        {
            case SSLVPN.Enumerations.LogLevel.Error:
                LogError(msg);
                break;

            case SSLVPN.Enumerations.LogLevel.Warning:
                LogWarning(msg);
                break;

            default:
                LogInfo(msg);
                break;
        }
    }

    private void ConnectionStatusDelegate(int status)
    {
        switch (status)
        {
            case 0:
                OnDisconnected();
                break;

            case 1:
                OnConnected();
                break;

            case 2:
                OnConnecting();
                break;

            case 3:
                OnFailed();
                break;
        }
    }

    /// <summary>
    /// Sets Failed directly instead of calling OnFailed, so it frees the config, disconnects and
    /// raises Failed itself.
    /// </summary>
    private void TimeouterCallback(object? state)
    {
        Connection.Status = SSLVPN.Enumerations.Connection.ConnectionStatus.Failed;
        _unmanagedConfig.FreeAndZeroMemory();

        LogError($"Failed connect '{Connection.Name}' withing 120 seconds");

        WireguardDisconnect(Connection.Id);
        ConnectionFailedEvent?.Invoke(this, Connection);
    }

    private void InternalConnect()
    {
        LogStartingInfo();
        OnConnecting();

        // A null config fails the attempt at once, and OnFailed disposes the timer that
        // OnConnecting just started.
        if (Connection.Config == null)
        {
            OnFailed();
            return;
        }

        // Keeps the part before the prefix length, so a value like a.b.c.d/32 becomes a.b.c.d for
        // comparison with local interface addresses. A config that is not a WireguardConfig throws
        // here, and Connect catches it.
        string connectionAddress = ((WireguardConfig)Connection.Config).Address.Split("/")[0];

        if (InterfaceUtility.RequestedIPAlreadyExists(connectionAddress))
        {
            // Reports the conflicting address through the info callback, with an empty device name
            // and IPv6, before failing.
            VpnInfoCallbackFunc(new VpnInfo { DevName = "", Ipv4 = connectionAddress, Ipv6 = ""});
            IpAlreadyInuse();
            return;
        }

        LogInfo("Calling wireguard library...");
        delegateWireguardLog = new WireguardLogCallback(WireguardLogDelegate);
        delegateWireguardStatus = new WireguardStatusCallback(ConnectionStatusDelegate);
        delegateWireguardInfo = new WireguardInfoCallback(VpnInfoCallbackFunc);
        delegateWireguardCleanupComplete = new WireguardCleanupCompleteCallback(WireguardCleanupCompleteDelegate);

        // A fresh UnmanagedConfig for each attempt, filled from the connection's WireGuard
        // settings.
        _unmanagedConfig = new UnmanagedConfig();
        Connection.GetUnmanagedWgConfig(ref _unmanagedConfig);

        WireguardConnect(
            _unmanagedConfig.ConfigPtr,
            delegateWireguardStatus,
            delegateWireguardLog,
            delegateWireguardInfo,
            delegateWireguardCleanupComplete
        );

        // Freed once WireguardConnect returns; the delegates stay referenced by their fields.
        _unmanagedConfig.FreeAndZeroMemory();
    }

    public void Connect()
    {
        // After Close, Connect only raises Disconnected and never calls the library.
        if (ManualOverride)
        {
            OnDisconnected();
            return;
        }

        try
        {
            InternalConnect();
        }
        catch (Exception ex)
        {
            LogError($"Wireguard error: {ex.Message}");
            Close();
        }
    }

    public void Close()
    {
        // Set first so that a Connect after Close skips the library.
        ManualOverride = true;

        LogInfo($"Calling wireguard disconnect for '{Connection.Name}', id = '{Connection.Id}'");
        WireguardDisconnect(Connection.Id);
        OnDisconnected();

        _unmanagedConfig.FreeAndZeroMemory();
    }

    /// <summary>
    /// This connector needs no file setup, so it always succeeds.
    /// </summary>
    public bool Initialize()
    {
        return true;
    }
}
