/*
 * Creates a new ClientStartService on each call, with its own WTS service.
 */
using Microsoft.Extensions.Logging;

namespace Solvelia.SSLVPN.Worker.Services;

public sealed class ClientStartServiceFactory
{
    public static IClientStartService Create(ILogger logger)
    {
        return new ClientStartService(logger);
    }
}
