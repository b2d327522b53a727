namespace Solvelia.SSLVPN.Enumerations;

/// <summary>
/// Message kinds for finding and uninstalling an old client, numbered 0 to 7 in the order listed on
/// one line.
/// </summary>
public enum OldClientUninstallMessageType
{
    OldClientGuidFound, OldClientGuidNotFound, OldClientUninstallStarted, OldClientUninstallSuccess, OldClientUninstallFailedExitCode, OldClientUninstallIdNotFound, OldClientUninstallExcpetion, InformationCanceled
}
