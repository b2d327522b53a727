namespace Solvelia.SSLVPN.Win32.Structs;

/// <summary>
/// Well-known Windows Filtering Platform layer and condition GUIDs, plus one sublayer GUID of this
/// client.
/// </summary>
public static class FWPMLayer
{
    /// <summary>
    /// FWPM_CONDITION_IP_REMOTE_PORT.
    /// </summary>
    public static readonly Guid FWPM_CONDITION_IP_REMOTE_PORT = new(0xc35a604d, 0xd22b, 0x4e1a, 0x91, 0xb4, 0x68, 0xf6, 0x74, 0xee, 0x67, 0x4b);

    /// <summary>
    /// FWPM_CONDITION_ALE_APP_ID.
    /// </summary>
    public static readonly Guid FWPM_CONDITION_ALE_APP_ID = new(0xd78e1e87, 0x8644, 0x4ea5, 0x94, 0x37, 0xd8, 0x09, 0xec, 0xef, 0xc9, 0x71);

    /// <summary>
    /// FWPM_LAYER_ALE_AUTH_CONNECT_V4.
    /// </summary>
    public static readonly Guid FWPM_LAYER_ALE_AUTH_CONNECT_V4 = new(0xc38d57d1, 0x05a7, 0x4c33, 0x90, 0x4f, 0x7f, 0xbc, 0xee, 0xe6, 0x0e, 0x82);

    /// <summary>
    /// FWPM_LAYER_ALE_AUTH_CONNECT_V6.
    /// </summary>
    public static readonly Guid FWPM_LAYER_ALE_AUTH_CONNECT_V6 = new(0x4a72393b, 0x319f, 0x44bc, 0x84, 0xc3, 0xba, 0x54, 0xdc, 0xb3, 0xb6, 0xb4);

    /// <summary>
    /// FWPM_CONDITION_IP_LOCAL_INTERFACE.
    /// </summary>
    public static readonly Guid FWPM_CONDITION_IP_LOCAL_INTERFACE = new(0x4cd62a49, 0x59c3, 0x4969, 0xb7, 0xf3, 0xbd, 0xa5, 0xd3, 0x28, 0x90, 0xa4);

    /// <summary>
    /// VPN_DNS_SUBLAYER.
    /// </summary>
    public static readonly Guid VPN_DNS_SUBLAYER = new(0x892a3df2, 0xaf94, 0x46a1, 0x8f, 0x30, 0x28, 0x5e, 0x20, 0xfe, 0x49, 0x98);

    /// <summary>
    /// FWPM_CONDITION_IP_REMOTE_ADDRESS.
    /// </summary>
    public static readonly Guid FWPM_CONDITION_IP_REMOTE_ADDRESS = new(0xb235ae9a, 0x1d64, 0x49b8, 0xa4, 0x4c, 0x5f, 0xf3, 0xd9, 0x09, 0x50, 0x45);

    /// <summary>
    /// FWPM_CONDITION_FLAGS.
    /// </summary>
    public static readonly Guid FWPM_CONDITION_FLAGS = new(0x632ce23b, 0x5167, 0x435c, 0x86, 0xd7, 0xe9, 0x03, 0x68, 0x4a, 0xa8, 0x0c);
}
