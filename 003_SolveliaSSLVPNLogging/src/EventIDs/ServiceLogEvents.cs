/*
 * Fixed event ID numbers for the service's three log severities.
 */
namespace Solvelia.SSLVPN.Logging.EventIDs;

public static class ServiceLogEvents
{
    public const int Information = 13001;
    public const int Warning = 13002;
    public const int Error = 13003;
}
