using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Models.Cloud;
using System;

namespace Solvelia.SSLVPN.EventArguments
{
    /// <summary>
    /// Represents the event argument for when a connection to the cloud is established.
    /// </summary>
    public class CloudConnectionArgs : EventArgs
    {
        /// <summary>
        /// Passed unchanged to the CloudConnection built by ToCloudConnection.
        /// </summary>
        public USPInformations Informations { get; set; }

        /// <summary>
        /// Gets or sets custom cloud connection information for the generated VPN connection.
        /// </summary>
        public CloudConnectionInformations ConnectionInformations { get; set; }

        /// <summary>
        /// Gets or sets the last cloud command received from the cloud.
        /// </summary>
        public LastCloudCommand LastCommand { get; set; }

        /// <summary>
        /// Gets or sets the error code associated with the status change of cloud operation.
        /// </summary>
        public ErrorCode ErrorCode { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudConnectionArgs"/> class.
        /// </summary>
        /// <param name="uspInformations">The USP informations.</param>
        /// <param name="cloudInformations">The cloud informations.</param>
        /// <param name="lastCommand">The last cloud command.</param>
        public CloudConnectionArgs(USPInformations uspInformations, CloudConnectionInformations cloudInformations, LastCloudCommand lastCommand)
        {
            // ErrorCode is not set here and keeps its default until assigned.
            Informations = uspInformations;
            ConnectionInformations = cloudInformations;
            LastCommand = lastCommand;
        }
        /// <summary>
        /// Converts the CloudConnectionInformations to a CloudConnection.
        /// </summary>
        /// <returns>The CloudConnection.</returns>
        public CloudConnection ToCloudConnection()
        {
            // Builds a new CloudConnection from the current property values on each call.
            // ErrorCode is not passed on.
            return new CloudConnection(Informations, ConnectionInformations, LastCommand);
        }
    }
}
