using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.Core;

/// <summary>
/// Finds and removes an installed old client.
/// </summary>
public interface ILocalVersionChecker
{
    public event Action? UninstallationCompletedEvent;
    public event Action<OldClientUninstallMessageType, string>? UninstallationProgressEvent;
    public event Action? UninstallationFailedEvent;

    public void SetUninstallerStatus(UninstallationType uninstallationType, string msg, OldClientUninstallMessageType uninstallMessageType = default);
    public bool IsOldClientInstalled(out object? uninstallValue);
    public void OldClientRemoval();
}
