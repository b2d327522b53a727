using Newtonsoft.Json;
using Solvelia.SSLVPN.Enumerations.Update;

namespace Solvelia.SSLVPN.DTOs.Update
{
    /// <summary>
    /// The result the updater writes as JSON when run silently with /pout, stored by the service
    /// as the last update. The updater (017) names the fields UpdaterStatus and UpdateVersion; its
    /// status numbers (015's UpdaterStatus: Success, UpdateAvaliable, Error, UpToDate, Checking,
    /// Progressing) are mapped by meaning, Checking as UpToDate.
    /// </summary>
    public class UpdateOutputDTO
    {
        private static readonly UpgradeStatus[] ByUpdaterStatus = [UpgradeStatus.Updated, UpgradeStatus.Avaliable,
            UpgradeStatus.Failed, UpgradeStatus.UpToDate, UpgradeStatus.UpToDate, UpgradeStatus.Progressing];

        [JsonIgnore]
        public UpgradeStatus Status { get; set; }

        [JsonProperty("UpdaterStatus")]
        private int UpdaterStatus
        {
            get => Array.IndexOf(ByUpdaterStatus, Status);
            set => Status = ByUpdaterStatus[value];
        }

        /// <summary>
        /// The version found or installed.
        /// </summary>
        [JsonProperty("UpdateVersion")]
        public string Version { get; set; } = string.Empty;
    }
}
