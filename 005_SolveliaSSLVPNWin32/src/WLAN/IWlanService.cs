namespace Solvelia.SSLVPN.Win32.WLAN;

public interface IWlanService
{
    /// <summary>
    /// SSID of the connected Wi-Fi network, or an empty string.
    /// </summary>
    string GetConnectedWLANSSID();
}
