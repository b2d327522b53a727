namespace Solvelia.SSLVPN.Win32.Enums;

public enum DOT11_PHY_TYPE
{
    dot11_phy_type_unknown = 0,

    /// <summary>
    /// Shares 0 with unknown, so the two cannot be told apart after conversion.
    /// </summary>
    dot11_phy_type_any = 0,

    dot11_phy_type_fhss = 1,

    dot11_phy_type_dsss = 2,

    dot11_phy_type_irbaseband = 3,

    dot11_phy_type_ofdm = 4,

    dot11_phy_type_hrdsss = 5,

    dot11_phy_type_erp = 6,

    dot11_phy_type_ht = 7,

    dot11_phy_type_vht = 8,

    dot11_phy_type_dmg = 9,

    dot11_phy_type_IHV_start = unchecked((int) 0x80000000),

    dot11_phy_type_IHV_end = -1
}
