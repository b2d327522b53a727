/*
 * Long-backed profile setting state, where Custom is 0 and Aktivated is 2.
 */
namespace Solvelia.SSLVPN.Profiles.Enumerations;

public enum SettingsType : long
{
    Custom,
    Deactivated,
    Aktivated
}
