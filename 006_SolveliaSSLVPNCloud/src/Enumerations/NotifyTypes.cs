/*
 * Lower-case names for the kinds of notification message.
 */
namespace Solvelia.SSLVPN.Cloud.Enumerations;

public enum NotifyTypes
{
    notify,
    byebye,
    action,
    limits
}
