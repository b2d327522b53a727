/*
 * Lower-case job module names, with an unknown member.
 */
namespace Solvelia.SSLVPN.Cloud.Enumerations;

public enum JobModuleType
{
    connections,
    settings,
    logs,
    system,
    client,
    applyvpn,
    applyprofile,
    unknown
}
