/*
 * Pairs a base token with the URL used to refresh it, and prints both through the shared member
 * chain.
 */
using System.Text;

namespace Solvelia.SSLVPN.Cloud.ValueObjects
{
    public record RefreshToken : BaseToken
    {
        public string RefreshUrl { get; set; }
        
        public RefreshToken()
        {
            RefreshUrl = string.Empty;
        }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("RefreshToken");
            stringBuilder.Append(" { ");
            // Base fields arrive through PrintMembers, giving for example RefreshToken { RawToken
            // = t, TokenStatus = Exists, RefreshUrl = u }.
            if (PrintMembers(stringBuilder))
            {
                stringBuilder.Append(' ');
            }
            stringBuilder.Append('}');
            return stringBuilder.ToString();
        }

        protected override bool PrintMembers(StringBuilder builder)
        {
            if (base.PrintMembers(builder))
            {
                builder.Append(", ");
            }
            builder.Append("RefreshUrl = ");
            builder.Append((object)this.RefreshUrl);
            return true;
        }
    }
}
