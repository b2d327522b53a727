namespace Solvelia.SSLVPN.Common
{
    /// <summary>
    /// The tables the config validators read: the options an OpenVPN config must hold, the accepted
    /// protocols, hashes and ciphers, and the sections and options of a WireGuard config.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Checked in this order; the first one missing is reported.
        /// </summary>
        public static readonly string[] OVPN_REQUIRED_OPTIONS = ["ca", "cert", "key", "remote", "dev"];

        /// <summary>
        /// Compared with the lower-cased value of the proto option.
        /// </summary>
        public static readonly string[] OVPN_SUPPORTED_PROTOCOLS = ["udp", "tcp", "udp4", "tcp4", "udp6", "tcp6", "tcp-client"];

        /// <summary>
        /// The values accepted for the auth option.
        /// </summary>
        public static readonly string[] CLIENT_GUIDEDIMPORT_HASHES = ["SHA1", "SHA224", "SHA256", "SHA384", "SHA512"];

        /// <summary>
        /// The values accepted for the cipher option.
        /// </summary>
        public static readonly string[] CLIENT_GUIDEDIMPORT_ENCRYPTIONS =
        [
            "AES-128-CBC", "AES-192-CBC", "AES-256-CBC",
            "AES-128-GCM", "AES-192-GCM", "AES-256-GCM",
            "BF-CBC", "CAST5-CBC", "DES-EDE-CBC", "DES-EDE3-CBC"
        ];

        /// <summary>
        /// One option of a WireGuard section: required, optional, or forbidden in that section.
        /// </summary>
        public sealed record WgOption(string Name, bool IsRequired = false, bool Forbidden = false);

        /// <summary>
        /// The sections in the order they are checked, each with whether it must be present.
        /// </summary>
        public static readonly (string Section, bool Required)[] WG_SECTIONS =
        [
            ("Interface", true),
            ("Peer", true),
            ("Solvelia VPN Client", false)
        ];

        /// <summary>
        /// The options read from each section of <see cref="WG_SECTIONS"/>.
        /// </summary>
        public static readonly Dictionary<string, WgOption[]> WG_SECTIONS_AND_OPTIONS = new()
        {
            ["Interface"] =
            [
                // Not required: stored and edited configs carry the private key in the connection,
                // not in the text.
                new("PrivateKey"),
                new("Address", IsRequired: true),
                new("DNS"),
                new("MTU"),
                new("ListenPort"),
                new("PublicKey", Forbidden: true),
                new("Endpoint", Forbidden: true),
                new("AllowedIPs", Forbidden: true)
            ],
            ["Peer"] =
            [
                new("PublicKey", IsRequired: true),
                new("AllowedIPs", IsRequired: true),
                new("Endpoint", IsRequired: true),
                new("PresharedKey"),
                new("PersistentKeepalive"),
                new("PrivateKey", Forbidden: true),
                new("Address", Forbidden: true)
            ],
            ["Solvelia VPN Client"] = []
        };
    }
}
