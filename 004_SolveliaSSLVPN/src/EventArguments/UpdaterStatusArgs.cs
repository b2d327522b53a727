using Solvelia.SSLVPN.Enumerations.Update;
using System;

namespace Solvelia.SSLVPN.EventArguments
{
    /// <summary>
    /// Represents the event argument for when the update operation have changed.
    /// </summary>
    public class UpdaterStatusArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the status of the update operation.
        /// </summary>
        public UpgradeStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the status message of the update operation.
        /// </summary>
        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the version to which the update is to be performed.
        /// </summary>
        public string VersionToUpdate { get; set; } = string.Empty;
    }
}
