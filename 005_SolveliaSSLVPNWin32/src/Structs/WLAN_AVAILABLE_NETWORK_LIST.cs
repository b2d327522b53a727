using System.Runtime.InteropServices;

namespace Solvelia.SSLVPN.Win32.Structs;

/// <summary>
/// Built by hand from a native buffer: two 32-bit header fields followed by an array of
/// WLAN_AVAILABLE_NETWORK entries.
/// </summary>
public struct WLAN_AVAILABLE_NETWORK_LIST
{
    public uint dwNumberOfItems;

    public uint dwIndex;

    public WLAN_AVAILABLE_NETWORK?[] Network;

    public WLAN_AVAILABLE_NETWORK_LIST(IntPtr ppAvailableNetworkList)
    {
        dwNumberOfItems = (uint) Marshal.ReadInt32(ppAvailableNetworkList, 0);
        dwIndex = (uint) Marshal.ReadInt32(ppAvailableNetworkList, 4);
        Network = new WLAN_AVAILABLE_NETWORK?[dwNumberOfItems];

        for (var i = 0; i < (int) dwNumberOfItems; i++)
        {
            // Entries start 8 bytes in, after the count and index; with entry size S, item i sits
            // at base + 8 + S*i.
            var memoryItem = new IntPtr(ppAvailableNetworkList.ToInt64() + 8 + Marshal.SizeOf(typeof(WLAN_AVAILABLE_NETWORK)) * i);
            Network[i] = (WLAN_AVAILABLE_NETWORK?) Marshal.PtrToStructure(memoryItem, typeof(WLAN_AVAILABLE_NETWORK));
        }
    }
}
