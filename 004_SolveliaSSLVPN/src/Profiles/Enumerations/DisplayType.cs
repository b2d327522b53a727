/*
 * Long-backed profile display type, where Custom is 0, so an unset value reads as Custom.
 */
namespace Solvelia.SSLVPN.Profiles.Enumerations;

public enum DisplayType : long
{
    Custom,
    System,
    Light,
    Dark
}
