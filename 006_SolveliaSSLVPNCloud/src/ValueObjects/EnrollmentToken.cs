/*
 * Extends the base token with its enrollment URL and reports the local machine name and user name
 * alongside it.
 */
using System;
using System.Text;

namespace Solvelia.SSLVPN.Cloud.ValueObjects
{
    public record EnrollmentToken : BaseToken
    {
        public string EnrollmentUrl { get; set; }
        /// <summary>
        /// Both names are read from the environment on every access rather than stored, so they
        /// reflect the process that reads them.
        /// </summary>
        public string Hostname => GetDeviceName();
        public string UserName => Environment.UserName;

        public EnrollmentToken()
        {
            EnrollmentUrl = string.Empty;
        }

        /// <summary>
        /// Environment.MachineName throws if the name cannot be obtained; that case becomes an
        /// empty string here.
        /// </summary>
        private static string GetDeviceName()
        {
            try
            {
                return System.Environment.MachineName;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("EnrollmentToken");
            stringBuilder.Append(" { ");
            if (PrintMembers(stringBuilder))
            {
                stringBuilder.Append(' ');
            }
            stringBuilder.Append('}');
            return stringBuilder.ToString();
        }

        protected override bool PrintMembers(StringBuilder builder)
        {
            // Base members come first, as in EnrollmentToken { RawToken = t, TokenStatus = Exists,
            // EnrollmentUrl = u, Hostname = PC1, UserName = user }.
            if (base.PrintMembers(builder))
            {
                builder.Append(", ");
            }
            builder.Append("EnrollmentUrl = ");
            builder.Append((object)this.EnrollmentUrl);
            builder.Append(", Hostname = ");
            builder.Append((object)this.Hostname);
            builder.Append(", UserName = ");
            builder.Append((object)this.UserName);
            return true;
        }
    }
}
