using Newtonsoft.Json;
using Solvelia.SSLVPN.Enumerations.Update;

namespace Solvelia.SSLVPN.DTOs.Update
{
    /// <summary>
    /// The result the updater writes as JSON when run silently with /pout, stored by the service
    /// as the last update. The updater (017) names the fields UpdaterStatus and UpdateVersion; its
    /// status numbers 1 (update available) and 2 (error) are Avaliable and Failed here.
    /// </summary>
    public class UpdateOutputDTO
    {
        [JsonProperty("UpdaterStatus")]
        public UpgradeStatus Status { get; set; }

        /// <summary>
        /// The version found or installed.
        /// </summary>
        [JsonProperty("UpdateVersion")]
        public string Version { get; set; } = string.Empty;
    }
}
