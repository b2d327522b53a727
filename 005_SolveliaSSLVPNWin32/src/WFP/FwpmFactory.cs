/*
 * Builds an IFwpmService backed by FwpmService, passing the optional logger through.
 */
using Microsoft.Extensions.Logging;

namespace Solvelia.SSLVPN.Win32.WFP;

public sealed class FwpmFactory
{
    public static IFwpmService Create(ILogger? logger = null)
    {
        return new FwpmService(logger);
    }
}
