/*
 * Long-backed profile language, where Custom is 0 and Deutsch precedes English.
 */
namespace Solvelia.SSLVPN.Profiles.Enumerations;

public enum LanguageType : long
{
    Custom,
    System,
    Deutsch,
    English
}
