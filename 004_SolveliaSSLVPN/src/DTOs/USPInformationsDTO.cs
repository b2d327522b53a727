using System.Globalization;
using Solvelia.SSLVPN.Models.Cloud;

namespace Solvelia.SSLVPN.DTOs
{
    /// <summary>
    /// Represents the stored form of the enrollment informations, with every value kept as a string.
    /// </summary>
    public class USPInformationsDTO
    {
        public string Active { get; set; } = bool.FalseString;
        public string TenantName { get; set; } = string.Empty;
        public string TenantDomain { get; set; } = string.Empty;
        public string DeviceID { get; set; } = string.Empty;
        public string EnrollmentDate { get; set; } = string.Empty;
        public string ASCPublicKey { get; set; } = string.Empty;

        /// <summary>
        /// An unreadable date gives DateTime.MinValue, the not-enrolled value.
        /// </summary>
        public USPInformations ToUSPInformations()
        {
            return new USPInformations
            {
                Active = Active.Equals(bool.TrueString),
                TenantName = TenantName,
                TenantDomain = TenantDomain,
                DeviceID = DeviceID,
                EnrollmentDate = DateTime.TryParse(EnrollmentDate, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var date) ? date : DateTime.MinValue,
                ASCPublicKey = ASCPublicKey
            };
        }
    }
}
