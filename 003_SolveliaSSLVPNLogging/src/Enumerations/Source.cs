/*
 * Lowercase source names valued 0 to 3, unlike LogTag, where Service is 4.
 */
namespace Solvelia.SSLVPN.Logging.Enumerations
{
    public enum Source
    {
        all,
        client,
        connection,
        service
    }
}
