namespace Solvelia.SSLVPN.Win32.DPI;

public sealed class DPIServiceFactory
{
    /// <summary>
    /// Each call returns a new, stateless service.
    /// </summary>
    public static IDPIService Create()
    {
        return new DPIService();
    }
}
