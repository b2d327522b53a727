/*
 * Reads the SSID of the connected wireless network on the first WLAN interface through the native
 * WLAN API. GetConnectedWLANSSID opens a client handle, enumerates interfaces, asks the first
 * interface for its available networks and takes the first entry flagged as connected. A failed
 * native call ends the lookup early with an empty string, and once the handle is open, OnError
 * closes it on those paths.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Win32.NativeMethods;
using Solvelia.SSLVPN.Win32.Structs;

namespace Solvelia.SSLVPN.Win32.WLAN;

internal class WlanService : IWlanService
{
    private readonly ILogger? _logger;

    public WlanService(ILogger? logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// An empty result stands for both a failed lookup and no connected network.
    /// </summary>
    public string GetConnectedWLANSSID()
    {
        if (WLANMethods.WlanOpenHandle(2, IntPtr.Zero, out _, out IntPtr clientHandle) != 0)
        {
            return string.Empty;
        }

        if (WLANMethods.WlanEnumInterfaces(clientHandle, IntPtr.Zero, out IntPtr interfaceList) != 0)
        {
            return OnError(clientHandle);
        }

        var wlanInterfaceListValue = Marshal.PtrToStructure(interfaceList, typeof(WLAN_INTERFACE_INFO_LIST)) as WLAN_INTERFACE_INFO_LIST?;
        // The interface list is freed as soon as it has been copied into a managed struct, and
        // only the copied GUID is used after that.
        WLANMethods.WlanFreeMemory(interfaceList);
        if (wlanInterfaceListValue is null)
        {
            return OnError(clientHandle);
        }

        var interfaceGuid = wlanInterfaceListValue.Value.InterfaceInfo[0].InterfaceGuid;
        if (interfaceGuid == Guid.Empty)
        {
            return OnError(clientHandle);
        }

        if (WLANMethods.WlanGetAvailableNetworkList(clientHandle, ref interfaceGuid, 3, IntPtr.Zero, out IntPtr networkList) != 0)
        {
            return OnError(clientHandle);
        }

        var wlan_available_network_list = new WLAN_AVAILABLE_NETWORK_LIST(networkList);
        var ssidName = string.Empty;

        for (uint i = 0; i < wlan_available_network_list.dwNumberOfItems; i++)
        {
            var network = wlan_available_network_list.Network[i];
            if (network is null)
            {
                continue;
            }

            WLAN_AVAILABLE_NETWORK networkValue = network.Value;
            // An entry counts as connected only when its flags equal either the connected flag
            // alone or connected plus profile-name-equals-SSID; any other combination is skipped.
            if (networkValue.dwFlags != WLAN_AVAILABLE_NETWORK_FLAG.WLAN_AVAILABLE_NETWORK_CONNECTED &&
                  networkValue.dwFlags != WLAN_AVAILABLE_NETWORK_FLAG.WLAN_AVAILABLE_NETWORK_CONNECTED + WLAN_AVAILABLE_NETWORK_FLAG.WLAN_AVAILABLE_NETWORK_PROFILE_NAME_EQUAL_TO_SSID)
            {
                continue;
            }


            // Trailing NUL bytes from the SSID byte buffer are trimmed, so a buffer holding "Home"
            // followed by zero bytes yields "Home".
            ssidName = Encoding.UTF8.GetString(networkValue.dot11Ssid.ucSSID).TrimEnd('\0');
            break;
        }

        WLANMethods.WlanFreeMemory(networkList);
        WLANMethods.WlanCloseHandle(clientHandle, IntPtr.Zero);

        return ssidName;
    }


    private static string OnError(IntPtr handle)
    {
        WLANMethods.WlanCloseHandle(handle, IntPtr.Zero);
        return string.Empty;
    }
}
