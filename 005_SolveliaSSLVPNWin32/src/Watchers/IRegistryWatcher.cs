namespace Solvelia.SSLVPN.Win32.Watchers;

public interface IRegistryWatcher : IDisposable
{
    event Action RegistryChanged;

    /// <summary>
    /// Only the first call on an instance takes effect.
    /// </summary>
    void Watch(string key);
}
