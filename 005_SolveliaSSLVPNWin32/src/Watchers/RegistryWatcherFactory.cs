namespace Solvelia.SSLVPN.Win32.Watchers;

public sealed class RegistryWatcherFactory
{
    /// <summary>
    /// Every call returns a new watcher with its own thread.
    /// </summary>
    public static IRegistryWatcher Create()
    {
        return new RegistryWatcher();
    }
}
