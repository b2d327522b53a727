namespace Solvelia.SSLVPN.Enumerations;

/// <summary>
/// The log levels the native VPN libraries pass to their log callbacks.
/// </summary>
public enum LogLevel
{
    Error = 0,
    Warning = 1,
    Info = 2,
    Debug = 3,
    Notice = 4
}
