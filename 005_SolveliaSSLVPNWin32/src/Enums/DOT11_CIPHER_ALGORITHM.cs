namespace Solvelia.SSLVPN.Win32.Enums;

public enum DOT11_CIPHER_ALGORITHM
{
    DOT11_CIPHER_ALGO_NONE = 0x00,

    DOT11_CIPHER_ALGO_WEP40 = 0x01,

    DOT11_CIPHER_ALGO_TKIP = 0x02,

    DOT11_CIPHER_ALGO_CCMP = 0x04,

    DOT11_CIPHER_ALGO_WEP104 = 0x05,

    DOT11_CIPHER_ALGO_BIP = 0x06,

    DOT11_CIPHER_ALGO_GCMP = 0x08,

    /// <summary>
    /// Shares 0x100 with RSN_USE_GROUP, so converting that value to a name gives only one of the
    /// two.
    /// </summary>
    DOT11_CIPHER_ALGO_WPA_USE_GROUP = 0x100,

    DOT11_CIPHER_ALGO_RSN_USE_GROUP = 0x100,

    DOT11_CIPHER_ALGO_WEP = 0x101,

    DOT11_CIPHER_ALGO_IHV_START = unchecked((int) 0x80000000),

    DOT11_CIPHER_ALGO_IHV_END = -1
}
