namespace Solvelia.SSLVPN.Win32.Enums;

public enum WTS_INFO_CLASS
{
    WTSInitialProgram,

    WTSApplicationName,

    WTSWorkingDirectory,

    WTSOEMId,

    WTSSessionId,

    WTSUserName,

    WTSWinStationName,

    WTSDomainName,

    WTSConnectState,

    WTSClientBuildNumber,

    WTSClientName,

    WTSClientDirectory,

    WTSClientProductId,

    WTSClientHardwareId,

    WTSClientAddress,

    WTSClientDisplay,

    WTSClientProtocolType,

    WTSIdleTime,

    WTSLogonTime,

    WTSIncomingBytes,

    WTSOutgoingBytes,

    WTSIncomingFrames,

    WTSOutgoingFrames,

    WTSClientInfo,

    WTSSessionInfo,

    WTSSessionInfoEx,

    WTSConfigInfo,

    WTSValidationInfo,

    WTSSessionAddressV4,

    WTSIsRemoteSession
}
