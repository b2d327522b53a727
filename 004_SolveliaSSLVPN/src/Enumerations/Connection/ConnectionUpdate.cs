/*
 * Marks how a connection list entry changed: added, updated or removed.
 */
namespace Solvelia.SSLVPN.Enumerations.Connection;

public enum ConnectionUpdate
{
    Added,
    Updated,
    Removed
}
