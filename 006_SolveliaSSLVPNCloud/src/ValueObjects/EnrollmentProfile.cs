/*
 * Carries the endpoint URLs and the enrollment token string of an enrollment profile. It turns
 * that string into an EnrollmentToken value object, while the other URLs stay on the profile.
 */
using System.Text;

namespace Solvelia.SSLVPN.Cloud.ValueObjects
{
    public record EnrollmentProfile
    {
        public string EnrollmentUrl { get; set; }
        public string RefreshUrl { get; set; }
        public string WebsocketServerUrl { get; set; }
        public string EnrollmentToken { get; set; }
        
        /// <summary>
        /// All four strings start empty rather than null.
        /// </summary>
        public EnrollmentProfile()
        {
            EnrollmentUrl = string.Empty;
            RefreshUrl = string.Empty;
            WebsocketServerUrl = string.Empty;
            EnrollmentToken = string.Empty;
        }

        /// <summary>
        /// Builds a new token on each call, copying the token string and the enrollment URL. It
        /// marks the token Exists without checking the string, so an empty profile yields an Exists
        /// token with an empty RawToken. RefreshUrl and WebsocketServerUrl are not carried over.
        /// </summary>
        public EnrollmentToken GetEnrollmentToken()
        {
            return new EnrollmentToken()
            {
                RawToken = this.EnrollmentToken,
                TokenStatus = Enumerations.TokenStatus.Exists,
                EnrollmentUrl = this.EnrollmentUrl
            };
        }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("EnrollmentProfile");
            stringBuilder.Append(" { ");
            // Output looks like EnrollmentProfile { EnrollmentUrl = a, RefreshUrl = b,
            // WebsocketServerUrl = c, EnrollmentToken = t }.
            if (PrintMembers(stringBuilder))
            {
                stringBuilder.Append(' ');
            }
            stringBuilder.Append('}');
            return stringBuilder.ToString();
        }

        protected virtual bool PrintMembers(StringBuilder builder)
        {
            builder.Append("EnrollmentUrl = ");
            builder.Append((object)this.EnrollmentUrl);
            builder.Append(", RefreshUrl = ");
            builder.Append((object)this.RefreshUrl);
            builder.Append(", WebsocketServerUrl = ");
            builder.Append((object)this.WebsocketServerUrl);
            builder.Append(", EnrollmentToken = ");
            builder.Append((object)this.EnrollmentToken);
            return true;
        }
    }
}
