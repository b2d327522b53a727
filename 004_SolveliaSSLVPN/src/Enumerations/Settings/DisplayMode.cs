/*
 * Long-backed display mode, where default(DisplayMode) is System, value 0.
 */
namespace Solvelia.SSLVPN.Enumerations.Settings;

public enum DisplayMode : long
{
    System,
    Dark,
    Light
}
