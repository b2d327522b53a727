/*
 * Long-backed language choice, with System 0 as the default.
 */
namespace Solvelia.SSLVPN.Enumerations.Settings;

public enum LanguageCulture : long
{
    System,
    English,
    Deutsch
}
