/*
 * Creates a new WtsService on each call.
 */
namespace Solvelia.SSLVPN.Win32.WTS;

public sealed class WtsServiceFactory
{
    public static IWtsService Create()
    {
        return new WtsService();
    }
}
