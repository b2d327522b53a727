using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;
using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Structs;

namespace Solvelia.SSLVPN.Workaround;

/// <summary>
/// Base for the native tunnel connectors: turns raw library states into connection statuses,
/// prompts for OTP and browser sign-in, forwards library logs and fails a connection that takes too
/// long.
/// </summary>
internal abstract class BaseConnector : IDisposable
{
    #region Constants

    // must match with openvpn VpnClientState (minus bitmask)
    protected enum OVPNLibStatus
    {
        /// <summary>
        /// Values are compared with the level passed to StateCallbackFunc, so they must stay in
        /// step with the native numbering.
        /// </summary>
        DISCONNECTED = 0,
        CONNECTED = 1,
        CONNECTING = 2,
        FAILED = 3,
        RESTART_FAIL = 4,
        AUTH_FAIL = 5,
        OPTION_VALIDATION_FAIL = 6,
        READING_FROM_SOCK_FAIL = 7,
        TUN_OPEN_FAIL = 8,
    }
    
    /// <summary>
    /// Only the low four bits of a raw state are kept, so 0x1C and 0x0C both become 12
    /// (STATE_CONN_ESTABLISHED).
    /// </summary>
    private const int STATE_MASK = 15;
    protected const int STATE_INIT = 0;
    private const int STATE_SSL_ERROR = 1;
    private const int STATE_SSL_HIBERNATE = 2;
    private const int STATE_WAIT_FOR_HARD_RESET = 3;
    private const int STATE_SSL_CONNECT = 4;
    private const int STATE_SSL_CONNECT_WANT_READ = 5;
    private const int STATE_SSL_GEN_KEY_DATA = 6;
    private const int STATE_SSL_WRITE_KEY_DATA = 7;
    private const int STATE_SSL_WRITE_KEY_DATA_WANT_READ = 8;
    private const int STATE_SSL_READ_KEY_DATA = 9;
    private const int STATE_SSL_ESTABLISHED = 10;
    private const int STATE_SSL_PUSH_REQUEST_SEND = 11;
    private const int STATE_CONN_ESTABLISHED = 12;
    private const int STATE_ANY = 13;
    private const int STATE_SOC_ERROR_RESTART_FAILED = 14;
    private const int STATE_SSL_ERROR_AUTH_FAILED = 15;

    // must match with openvpn State (minus bitmask)
    #endregion Constants

    #region Fields

    // Index and OpenVPN Lib mapping
    private static readonly Dictionary<int, OVPNLibStatus> _stateMapping = new()
    {
        [STATE_INIT] = OVPNLibStatus.DISCONNECTED,
        [STATE_SSL_ERROR] = OVPNLibStatus.FAILED,
        [STATE_SSL_HIBERNATE] = OVPNLibStatus.DISCONNECTED,
        [STATE_WAIT_FOR_HARD_RESET] = OVPNLibStatus.CONNECTING,
        [STATE_SSL_CONNECT] = OVPNLibStatus.CONNECTING,
        [STATE_SSL_CONNECT_WANT_READ] = OVPNLibStatus.CONNECTING,
        [STATE_SSL_GEN_KEY_DATA] = OVPNLibStatus.CONNECTING,
        [STATE_SSL_WRITE_KEY_DATA] = OVPNLibStatus.CONNECTING,
        [STATE_SSL_WRITE_KEY_DATA_WANT_READ] = OVPNLibStatus.CONNECTING,
        [STATE_SSL_READ_KEY_DATA] = OVPNLibStatus.CONNECTING,
        [STATE_SSL_ESTABLISHED] = OVPNLibStatus.CONNECTING,
        [STATE_SSL_PUSH_REQUEST_SEND] = OVPNLibStatus.CONNECTING,
        [STATE_CONN_ESTABLISHED] = OVPNLibStatus.CONNECTED,
        [STATE_ANY] = OVPNLibStatus.DISCONNECTED,
        [STATE_SOC_ERROR_RESTART_FAILED] = OVPNLibStatus.RESTART_FAIL,
        [STATE_SSL_ERROR_AUTH_FAILED] = OVPNLibStatus.AUTH_FAIL,
    };

    // Mapping State to Connection Status
    private static readonly Dictionary<OVPNLibStatus, Enumerations.Connection.ConnectionStatus> _statusMapping = new()
    {
        { OVPNLibStatus.DISCONNECTED, Enumerations.Connection.ConnectionStatus.Disconnected },
        { OVPNLibStatus.CONNECTED, Enumerations.Connection.ConnectionStatus.Connected },
        { OVPNLibStatus.CONNECTING, Enumerations.Connection.ConnectionStatus.Connecting },
        { OVPNLibStatus.FAILED, Enumerations.Connection.ConnectionStatus.Failed },
        { OVPNLibStatus.RESTART_FAIL, Enumerations.Connection.ConnectionStatus.RestartFailed },
        { OVPNLibStatus.AUTH_FAIL, Enumerations.Connection.ConnectionStatus.AuthFailed },
        { OVPNLibStatus.OPTION_VALIDATION_FAIL, Enumerations.Connection.ConnectionStatus.OptionsValidationFailed },
        { OVPNLibStatus.READING_FROM_SOCK_FAIL, Enumerations.Connection.ConnectionStatus.ReadBigDataFailed },
    };

    /// <summary>
    /// Seconds; StartTimeouter multiplies by 1000, giving a 120000 ms due time.
    /// </summary>
    protected const int CONNECT_TIMEOUT = 120;

    /// <summary>
    /// 120s for OTP
    /// </summary>
    private const int TIMEOUT_OTP = 120;
    #endregion Fields

    #region OVPN-Lib Lifecycle

    #region Initialize

    /// <summary>
    /// Cdecl must match the native side; a wrong convention corrupts the stack on every callback.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    protected delegate void VpnInfoCallback(VpnInfo info);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    protected delegate void LogCallback(int logLevel, StringBuilder sb);

    #endregion

    #region Events

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    protected delegate void StateChangeCallback(int lastState, int newState);

    /// <summary>
    /// answer is a native buffer that WriteToAnswerBuffer fills with at most 64 bytes.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    protected delegate void UserInteractCallback(nint question, nint answer, ulong length);

    /// <summary>
    /// url is read as an ANSI C string; timeout must be positive or the request is dropped.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    protected delegate void ExternalWebAuthCallback(int timeout, nint url);

    /// <summary>
    ///     Called after connection is established
    /// </summary>
    protected abstract void OnConnected();

    /// <summary>
    ///     Called before connection is established
    /// </summary>
    protected abstract void OnConnecting();

    /// <summary>
    ///     Called on connection state change
    /// </summary>
    /// <param name="status">new state</param>
    protected abstract void OnStatusChanged(Enumerations.Connection.ConnectionStatus status);

    #endregion

    #region Disconnect

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    protected delegate int TunCloseCallback(nint context);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    protected delegate int TunOpenCallback(nint config, nint context);

    #endregion

    #endregion

    /// <summary>
    /// Receives native status levels; only TUN_OPEN_FAIL (8) is acted on.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    protected delegate void StateCallback(int level);

    #region Path-Initialization

    /// <summary>
    ///     In Debug Mode, the libovpn.dll is located in the debug folder
    ///     This is only used for testing purposes and ensures that we don't need to copy the file each time we build the dll
    /// </summary>
    [Conditional("DEBUG")]
    protected abstract void InitalizeDebugPath();

    /// <summary>
    ///     Called on Release Mode, the libovpn.dll is located in the release folder
    /// </summary>
    [Conditional("RELEASE")]
    protected abstract void InitalizeReleasePath();

    #region Helper

    /// <summary>
    ///     Returns a timer that calls the Callback after specific time.
    /// </summary>
    /// <param name="timerCallback">callback function</param>
    /// <param name="dueTime">specific time in milliseconds</param>
    /// <returns>timer</returns>
    private static Timer CreateTimer(Action<object?> timerCallback, int dueTime) =>
        new(
            state =>
            {
                // Runs on a thread-pool thread, not the caller's thread.
                timerCallback?.Invoke(state);
            },
            null,
            dueTime,
            Timeout.Infinite);

    #endregion
    #endregion

    /// <summary>
    ///     OTP Field value
    /// </summary>
    private string _otpValue;

    private bool _disposedValue;

    /// <summary>
    ///     Timer that fails the connection process after a timeout
    /// </summary>
    private Timer? _timeouter;

    /// <summary>
    /// Keeps a second StartTimeouter call from replacing a running timer; DisposeTimeouter clears
    /// it.
    /// </summary>
    private bool _timeouterIsRunning;

    /// <summary>
    ///     Set when the library reports that the TUN device couldn't be opened
    /// </summary>
    private bool _tunOpenFailed;

    /// <summary>
    /// Wraps a zero handle; it is only disposed in Dispose(bool).
    /// </summary>
    private readonly SafeHandle _safeHandle = new SafeFileHandle(IntPtr.Zero, true);

    private readonly StringBuilder _lastErrorMessage = new();

    private readonly Models.Connection _connection;

    private readonly bool _isPortable;

    /// <summary>
    ///     OTP Requested Event
    /// </summary>
    private readonly ManualResetEventSlim _otpReceivedEvent;

    private readonly Action<LoggingArgs> _logDataAdded;

    /// <summary>
    ///     Creates a connector for the given connection
    /// </summary>
    /// <param name="connection">connection information</param>
    /// <param name="logDataAdded">callback for log messages</param>
    /// <param name="isPortable">whether the client runs as portable version</param>
    protected BaseConnector(Models.Connection connection, Action<LoggingArgs> logDataAdded, bool isPortable)
    {
        _connection = connection;
        _isPortable = isPortable;
        _otpReceivedEvent = new ManualResetEventSlim(false);
        _logDataAdded = logDataAdded;
        _otpValue = string.Empty;
        RootFile = string.Empty;
        LibPath = string.Empty;
    }

    #region Connection Control

    protected string RootFile { get; set; }

    protected bool IsPortable => _isPortable;

    /// <summary>
    ///     Connection information
    /// </summary>
    public Models.Connection Connection => _connection;

    /// <summary>
    ///     VPN Info for Current Connection
    /// </summary>
    public VpnInfo VpnInfo { get; set; }

    /// <summary>
    ///     Used to determine which lib to use
    /// </summary>
    public string LibPath { get; protected set; }

    public bool ManualOverride { get; set; }

    #endregion

    /// <summary>
    ///     Receiving last error message
    /// </summary>
    public StringBuilder LastErrorMessage => _lastErrorMessage;

    #region Init / Dispose

    /// <summary>
    ///     Create a timeouter callback for connection process
    /// </summary>
    protected void StartTimeouter(Action<object?> timerCallback, Action<Exception>? exceptionAction = null)
    {
        // Creation errors go to exceptionAction, or are swallowed when none is given.
        try
        {
            if (_timeouterIsRunning)
            {
                return;
            }

            // Fires once (period Infinite) after 120 s unless DisposeTimeouter runs first.
            _timeouter = CreateTimer(timerCallback, CONNECT_TIMEOUT * 1000);

            _timeouterIsRunning = true;
        }
        catch (Exception ex)
        {
            exceptionAction?.Invoke(ex);
        }
    }

    /// <summary>
    ///     Disposing timeouter for connection process
    /// </summary>
    protected void DisposeTimeouter()
    {
        if (_timeouter is not null)
        {
            // Disposing before the callback fires stops it; a callback already running still
            // completes.
            _timeouter?.Dispose();
            _timeouter = null;
        }

        _timeouterIsRunning = false;
    }

    /// <summary>
    ///     Setups LibPaths for debug and releas enviroment
    /// </summary>
    protected virtual void InitializeContionialPath()
    {
        // A portable build looks for the library next to the working directory, picking the
        // WireGuard or OpenVPN library by import type.
        if (_isPortable)
        {
            RootFile = Path.Combine(Environment.CurrentDirectory, Connection.ImportType == Enumerations.ImportTypeEnum.Wireguard ? WG_DLL_NAME : SSL_DLL_NAME);
        }
        else
        {
            // Only called when the RELEASE symbol is defined; otherwise RootFile stays as it was.
            InitalizeReleasePath();
        }
    }

    /// <summary>
    ///     Disposes the reference of variables in c# context
    /// </summary>
    /// <param name="disposing"></param>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                _safeHandle.Dispose();
            }

            _disposedValue = true;
        }
    }
    #region Constants
    protected const string SSL_DLL_NAME = "ovpn.dll";
    protected const string SSL_DLL_PATH = @"Solvelia VPN Client\Service\ovpn.dll";
    protected const string WG_DLL_NAME = "WireguardWrapper.dll";
    protected const string WG_DLL_PATH = @"Solvelia VPN Client\Service\WireguardWrapper.dll";
    protected const string CONNECT_ENTRY_POINT = "ovpn_client_connect";
    protected const string DISCONNECT_ENTRY_POINT = "ovpn_client_disconnect";
    protected const string LOG_ENTRY_POINT = "msg_set_handler";
    #endregion
    #endregion Init / Dispose

    #region Logging

    /// <summary>
    ///     Stores the last error message
    /// </summary>
    /// <param name="msg">message</param>
    private void SetLastError(string msg)
    {
        try
        {
            _lastErrorMessage.Clear();
            _lastErrorMessage.AppendLine(msg);
        }
        catch (Exception ex)
        {
            _lastErrorMessage.Clear();
            _lastErrorMessage.AppendLine(ex.Message);
        }
    }

    /// <summary>
    ///     Log inital message when starting connection
    /// </summary>
    protected void LogStartingInfo() => _logDataAdded?.Invoke(new(2, $"-------------- Start Tunnel --------------", Connection.IsSystemConnection, Connection));

    /// <summary>
    ///     Log to UI
    /// </summary>
    /// <param name="msg">message</param>
    protected void LogInfo(string msg)
    {
        // Keep-alive messages are dropped so they don't flood the log.
        if (msg.Contains("ping-frame"))
        {
            return;
        }

        _logDataAdded?.Invoke(new(2, msg, Connection.IsSystemConnection, Connection));
    }

    /// <summary>
    ///     Log to UI
    /// </summary>
    /// <param name="msg">message</param>
    protected void LogWarning(string msg) => _logDataAdded?.Invoke(new(3, msg, Connection.IsSystemConnection, Connection));

    /// <summary>
    ///     Log to UI
    /// </summary>
    /// <param name="msg">message</param>
    protected void LogError(string msg)
    {
        // Every error log also replaces the message exposed by LastErrorMessage.
        SetLastError(msg);

        _logDataAdded?.Invoke(new(4, msg, Connection.IsSystemConnection, Connection));
    }

    /// <summary>
    ///     Called only ```DEBUG``` mode to log debug messages
    /// </summary>
    /// <param name="msg"></param>
    [Conditional("DEBUG")]
    protected void LogDebugInfo(string msg, [System.Runtime.CompilerServices.CallerMemberName] string callerMemberName = "")
    {
        var builder = new StringBuilder();

        builder.Append($"[DEBUG] ");

        if (!string.IsNullOrEmpty(callerMemberName))
        {
            builder.Append(callerMemberName);
        }
        else
        {
            builder.Append(msg);
        }

        // The message is appended again after the member name, so with no member name it appears
        // twice.
        builder.Append(msg);

        _logDataAdded?.Invoke(new(2, builder.ToString(), Connection.IsSystemConnection, Connection));
    }

    /// <summary>
    ///     Logs debug messages except received packet messages
    /// </summary>
    /// <param name="stringBuilder">Contains logging message</param>
    private void FilterDebugMessage(StringBuilder stringBuilder)
    {
        // Packet-receive debug lines are dropped because they appear for every packet.
        if (stringBuilder.ToString().Contains("rcvd packet"))
        {
            return;
        }

        LogInfo(stringBuilder.ToString());
    }
    #endregion Logging

    #region ovpn.dll methods

    /// <summary>
    ///     Callback that hold propertie of current connection
    /// </summary>
    /// <param name="info"></param>
    protected void VpnInfoCallbackFunc(VpnInfo info)
    {
        VpnInfo = info;

        LogInfo($"'{Connection.Name}' is using following network interface, Name: '{info.DevName}', IPv4: '{info.Ipv4}', IPv6: '{info.Ipv6}'");
    }

    /// <summary>
    ///     Callback to log information
    /// </summary>
    /// <param name="logLevel">Logging level</param>
    /// <param name="sb">Contains logging message</param>
    protected void LogCallbackFunc(int logLevel, StringBuilder sb)
    {
        // Library levels 0-4 map to error, warning, info, debug and notice; other levels are
        // ignored.
        switch (logLevel)
        {
            // error log
            case 0:
                LogError(sb.ToString());
                break;

            // warning log
            case 1:
                LogWarning(sb.ToString());
                break;

            // info log
            case 2:
                LogInfo(sb.ToString());

                break;

            // debug log
            case 3:
                FilterDebugMessage(sb);
                break;

            // notice log
            case 4:
                LogInfo(sb.ToString());
                break;

            // unknown log
            default:
                break;
        }
    }

    /// <summary>
    ///     Write OTP in buffer asked by the connection <see href="https://openvpn.net/community-resources/management-interface/">Openvpn managment interface</see>
    /// </summary>
    /// <param name="question">Question send by the lib, what kind of data does it want</param>
    /// <param name="answer">data buffer to fill and return</param>
    /// <param name="length">Length of data buffer</param>
    protected void UserInteractCallbackFunc(nint question, nint answer, ulong length)
    {
        // Reset before raising the challenge, so a Set left over from an earlier prompt doesn't
        // answer this one.
        _otpReceivedEvent.Reset();

        OTPChallange?.Invoke(Connection);

        // Blocks the native library's calling thread for up to 120 s while waiting for
        // SetOTPValue.
        if(_otpReceivedEvent.Wait(TimeSpan.FromSeconds(TIMEOUT_OTP)))
        {
            if (!string.IsNullOrEmpty(_otpValue))
            {
                WriteToAnswerBuffer(answer, _otpValue, length);
                // Cleared after use so the same OTP is never sent to a later prompt.
                _otpValue ="";
                return;
            }
        }
        // Reached on timeout and also when an empty OTP was submitted; the answer buffer is left
        // unwritten.
        LogError("OTP Input Timeout");
    }

    /// <summary>
    ///     Write answer buffer
    /// </summary>
    /// <param name="buffer">answer buffer</param>
    /// <param name="value">value to write in buffer</param>
    /// <param name="maxLength">maximum length</param>
    private static void WriteToAnswerBuffer(IntPtr buffer, string value, ulong maxLength)
    {
        // The answer is a NUL-terminated UTF-8 string in a fixed 64-byte block, and the length
        // argument is not checked.
        var adjustedBuffer = Encoding.UTF8.GetBytes(value);

        // Values longer than 64 bytes are dropped entirely, not cut short.
        if (adjustedBuffer.Length > 64)
        {
            return;
        }

        var resBuffer = new byte[64];

        Array.Copy(adjustedBuffer, resBuffer, adjustedBuffer.Length);

        // A value of exactly 64 bytes has no terminating NUL.
        if (adjustedBuffer.Length < 64)
        {
            resBuffer[adjustedBuffer.Length] = 0;
        }

        // Always writes the full 64 bytes, so the native buffer must hold at least that many.
        Marshal.Copy(resBuffer, 0, buffer, 64);
    }

    /// <summary>
    ///     Start new process to authenticate over browser
    /// </summary>
    protected void ExternalWebAuthCallbackFunc(int timeout, nint url)
    {
        try
        {
            var uri = Marshal.PtrToStringAnsi(url);

            if (string.IsNullOrEmpty(uri))
            {
                LogError("No url for web auth found");
                return;
            }
            if (timeout <= 0)
            {
                LogError("No timeout for web auth found");
                return;
            }

            // Only https URLs are passed on to the sign-in handler.
            if(!uri.StartsWith("https://") || string.IsNullOrEmpty(uri))
            {
                LogError("Web authentification failed, no url was submitted.");
                return;
            }

            ExternalWebAuthenticationEvent?.Invoke(uri, _connection);
        }
        catch
        {
            LogError("Web authentification failed, an error occured while starting the browser-process.");
        }
    }

    /// <summary>
    ///     Masks the raw openvpn state and maps it to the lib status
    /// </summary>
    /// <param name="rawState">raw openvpn state</param>
    /// <returns>lib status</returns>
    private static OVPNLibStatus MapState(int rawState)
    {
        // Unknown masked values (none exist for 0-15 today) fall back to FAILED.
        var maskedState = rawState & STATE_MASK;

        if (!_stateMapping.TryGetValue(maskedState, out var status))
        {
            return OVPNLibStatus.FAILED;
        }

        return status;
    }

    /// <summary>
    ///     Handles the new lib status
    /// </summary>
    /// <param name="ovpnStatus">new lib status</param>
    private void HandleStatusChange(OVPNLibStatus ovpnStatus)
    {
        // Once the TUN open has failed, every later state is reported as Failed until Dispose
        // clears the flag.
        if (_tunOpenFailed)
        {
            OnStatusChanged(Enumerations.Connection.ConnectionStatus.Failed);
            return;
        }

        var status = _statusMapping.GetValueOrDefault(ovpnStatus, Enumerations.Connection.ConnectionStatus.Failed);

        // Connected and Connecting go to their own hooks, which also raise events and start the
        // timer.
        if (ovpnStatus == OVPNLibStatus.CONNECTED)
        {
            OnConnected();
            return;
        }

        if (ovpnStatus == OVPNLibStatus.CONNECTING)
        {
            OnConnecting();
            return;
        }

        OnStatusChanged(status);
    }

    /// <summary>
    ///     Inform about new VPN state
    /// </summary>
    /// <param name="lastState">old vpn state</param>
    /// <param name="newState">new vpn state</param>
    protected void ConnectionStateCallbackFunc(int lastState, int newState)
    {
        var state = MapState(newState); // masks the openvpn state

        // The unmasked value is checked, so only an exact 0 is skipped; a masked 0 with higher
        // bits set reaches the handler as DISCONNECTED.
        if (newState == STATE_INIT)
        {
            return;
        }
        HandleStatusChange(state);
    }

    /// <summary>
    ///     Callback to catch 'tun open failed'
    /// </summary>
    protected void StateCallbackFunc(int level)
    {
        if (level == (int)OVPNLibStatus.TUN_OPEN_FAIL)
        {
            LogError("TUN open failed");
            _tunOpenFailed = true;
        }
    }

    #region Interface

    public event Action<Models.Connection>? OTPChallange;

    public event Action<string, Models.Connection>? ExternalWebAuthenticationEvent;

    /// <summary>
    ///     Sets OTP value and set event
    /// </summary>
    /// <param name="value">OTP</param>
    public void SetOTPValue(string value)
    {
        _otpValue = value;
        _otpReceivedEvent.Set();
    }

    /// <summary>
    ///     Dispose Connector
    /// </summary>
    public void Dispose()
    {
        // Resets the flags so the connector reads as idle before release.
        _tunOpenFailed = false;
        ManualOverride = false;

        DisposeTimeouter();
        try
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
            // Disposed after base cleanup; a waiting UserInteractCallbackFunc would throw on it.
            _otpReceivedEvent.Dispose();
        }
        catch
        {
            // ignore
        }
    }

    #endregion Interface

    #endregion ovpn.dll methods

    /// <summary>
    /// Passed by value to the native connect call, so field order and delegate types must match the
    /// native struct.
    /// </summary>
    protected struct VpnClientFunctions
    {
        public StateChangeCallback StateChange;

        /// <summary>
        ///     When generic data is requested.
        /// </summary>
        public UserInteractCallback UserInteract;

        /// <summary>
        ///     External Web Page as login
        /// </summary>
        public ExternalWebAuthCallback ExternalWebAuth;

        /// <summary>
        ///     When dll wants to open the tun device
        /// </summary>
        public TunOpenCallback TunOpen;

        /// <summary>
        ///     When dll wants to close
        /// </summary>
        public TunCloseCallback TunClose;
    }
}
