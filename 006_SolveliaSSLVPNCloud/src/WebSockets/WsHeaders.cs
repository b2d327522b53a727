/*
 * Holds header name and value pairs that ConnectAsync passes, with the access token, to
 * AddRequiredHeaders. The product header is fixed, and the constructor fills in version,
 * architecture and machine id.
 */
namespace Solvelia.SSLVPN.Cloud.WebSockets
{
    public record WsHeaders
    {
        // Fields
        private (string, string) _product = ("de-solvelia-product", "win-vpn");
        /// <summary>
        /// These start with empty values until the constructor replaces them.
        /// </summary>
        private (string, string) _version = ("de-solvelia-version", string.Empty);
        private (string, string) _arch = ("de-solvelia-arch", string.Empty);
        private (string, string) _machineId = ("de-solvelia-machine-id", string.Empty);

        // Properties
        public (string, string) Product { get => _product; set => _product = value; }
        public (string, string) Version { get => _version; set => _version = value; }
        public (string, string) Architecture { get => _arch; set => _arch = value; }
        public (string, string) MachineId { get => _machineId; set => _machineId = value; }
        public string Authorization => "Authorization";

        /// <summary>
        /// The arguments supply only the value half of each pair; the header name is restated here.
        /// </summary>
        public WsHeaders(string version, string architecture, string machineId)
        {
            Version = ("de-solvelia-version", version);
            Architecture = ("de-solvelia-arch", architecture);
            MachineId = ("de-solvelia-machine-id", machineId);
        }

    }
}
