/*
 * Log source tags: All 0, Client 1, Connection 2, and Service as Connection * 2, which is 4.
 */
namespace Solvelia.SSLVPN.Logging.Enumerations;

public enum LogTag
{
    All,
    Client,
    Connection,

    Service = Connection * 2
}
