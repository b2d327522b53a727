namespace Solvelia.SSLVPN.Win32.Enums;

/// <summary>
/// Numbering starts at 1 and matches the native values.
/// </summary>
public enum DOT11_BSS_TYPE
{
    dot11_BSS_type_infrastructure = 1,

    dot11_BSS_type_independent = 2,

    dot11_BSS_type_any = 3
}
