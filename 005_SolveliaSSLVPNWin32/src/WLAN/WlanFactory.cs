/*
 * Builds an IWlanService backed by WlanService, passing the optional logger through.
 */
using Microsoft.Extensions.Logging;

namespace Solvelia.SSLVPN.Win32.WLAN;

public sealed class WlanFactory
{
    public static IWlanService Create(ILogger? logger = null)
    {
        return new WlanService(logger);
    }
}
