namespace Solvelia.SSLVPN.Win32.Processes;

public sealed class ProcessServiceFactory
{
    /// <summary>
    /// Each call returns a new service with its own handle list.
    /// </summary>
    public static IProcessService Create()
    {
        return new ProcessService();
    }
}
