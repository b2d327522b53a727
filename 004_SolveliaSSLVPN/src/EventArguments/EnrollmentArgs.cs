using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Enumerations.Cloud;

namespace Solvelia.SSLVPN.EventArguments
{
    /// <summary>
    /// Represents the event argument for when a enrollment is performed.
    /// </summary>
    public class EnrollmentArgs
    {
        /// <summary>
        /// Gets or sets the status of the enrollment operation.
        /// </summary>
        public EnrollmentStatus Status { get; set; }
        /// <summary>
        /// Gets or sets the error code associated with the status change of enrollment operation.
        /// </summary>
        public ErrorCode ErrorCode { get; set; }
    }
}
