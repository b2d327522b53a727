namespace Solvelia.SSLVPN.Core.ComandLine;

/// <summary>
/// How the application starts; a start without arguments keeps Default and shows the window.
/// </summary>
public enum StartupType
{
    Default,
    Silent,
    Migration,
    Enrollment,
    FailedCommandLineArgs,
    Portable
}
