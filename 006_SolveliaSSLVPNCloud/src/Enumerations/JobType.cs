/*
 * Lower-case job kinds: vpn, model, action and an unknown member.
 */
namespace Solvelia.SSLVPN.Cloud.Enumerations;

public enum JobType
{
    vpn,
    model,
    action,
    unknown
}
