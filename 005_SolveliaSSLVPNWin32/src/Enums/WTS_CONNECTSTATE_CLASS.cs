namespace Solvelia.SSLVPN.Win32.Enums;

public enum WTS_CONNECTSTATE_CLASS
{
    WTSActive,

    WTSConnected,

    WTSConnectQuery,

    WTSShadow,

    WTSDisconnected,

    WTSIdle,

    WTSListen,

    WTSReset,

    WTSDown,

    WTSInit
}
