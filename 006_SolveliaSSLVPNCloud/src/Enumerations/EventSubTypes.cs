/*
 * Subtypes an event can carry, numbered from zero in the order declared.
 */
namespace Solvelia.SSLVPN.Cloud.Enumerations;

public enum EventSubTypes
{
    Startup,
    ClientOpen,
    SecurityChanged,
    UpdateAvaliable
}
