namespace Solvelia.SSLVPN.Win32.WSC;

public interface IWscService : IDisposable
{
    /// <summary>
    /// Raised when a value under the UAC policy key changes.
    /// </summary>
    event Action? UACChanged;

    /// <summary>
    /// Registers the security-change action with the Security Center.
    /// </summary>
    void RegisterCallback();

    void UnregisterCallback();

    /// <summary>
    /// Starts watching the UAC policy key.
    /// </summary>
    void RegisterUACChanges();
}
