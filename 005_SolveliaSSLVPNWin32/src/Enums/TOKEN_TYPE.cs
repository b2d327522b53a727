namespace Solvelia.SSLVPN.Win32.Enums;

public enum TOKEN_TYPE
{
    TokenPrimary = 1,

    TokenImpersonation = 2
}
