namespace Solvelia.SSLVPN.Win32.Enums;

public enum DOT11_AUTH_ALGORITHM
{
    DOT11_AUTH_ALGO_80211_OPEN = 1,

    DOT11_AUTH_ALGO_80211_SHARED_KEY = 2,

    DOT11_AUTH_ALGO_WPA = 3,

    DOT11_AUTH_ALGO_WPA_PSK = 4,

    DOT11_AUTH_ALGO_WPA_NONE = 5,

    DOT11_AUTH_ALGO_RSNA = 6,

    DOT11_AUTH_ALGO_RSNA_PSK = 7,

    /// <summary>
    /// Values from here to -1 form one signed range as a 32-bit int.
    /// </summary>
    DOT11_AUTH_ALGO_IHV_START = unchecked((int) 0x80000000),

    DOT11_AUTH_ALGO_IHV_END = -1
}
