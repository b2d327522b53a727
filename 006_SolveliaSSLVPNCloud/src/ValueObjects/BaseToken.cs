/*
 * Holds a raw JWT string and a status, and parses the string on demand into a JsonWebToken that
 * the debug logger reads field by field. Derived token records extend the same ToString and
 * PrintMembers chain, so each prints its own type name followed by the base members and then its
 * own.
 */
using System;
using System.Diagnostics;
using System.Text;

using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.JsonWebTokens;

using Solvelia.SSLVPN.Cloud.Enumerations;
using Solvelia.SSLVPN.Cloud.Extensions;

namespace Solvelia.SSLVPN.Cloud.ValueObjects
{
    public record BaseToken
    {
        public string RawToken { get; set; }
        public TokenStatus TokenStatus { get; set; }
        
        /// <summary>
        /// A new token starts empty and marked Missing. Callers set RawToken and TokenStatus
        /// separately, and nothing here keeps the two in step.
        /// </summary>
        public BaseToken()
        {
            RawToken = string.Empty;
            TokenStatus = TokenStatus.Missing;
        }

        /// <summary>
        /// Parses RawToken again on every call. It returns null for null or empty text, and also
        /// when the JsonWebToken constructor throws on malformed input, so a caller cannot tell a
        /// missing token from an unparsable one.
        /// </summary>
        public JsonWebToken? ConvertToJwtObject()
        {
            if (string.IsNullOrEmpty(RawToken))
            {
                return null;
            }

            try
            {
                return new JsonWebToken(RawToken);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Calls to this method are dropped from builds that lack the DEBUG symbol. A null logger
        /// turns every line into a no-op, and an unparsable token logs each value as null.
        /// </summary>
        [Conditional("DEBUG")]
        public void DebugLogJWTValues(ILogger logger)
        {
            var jwtToken = ConvertToJwtObject();

            using (logger?.BeginScope("JWT"))
            {
                logger?.LogInformation("ID: {id}", jwtToken?.Id);
                logger?.LogInformation("AZP: {azp}", jwtToken?.Azp);
                logger?.LogInformation("CTY: {cty}", jwtToken?.Cty);
                logger?.LogInformation("ALG: {alg}", jwtToken?.Alg);
                logger?.LogInformation("KID: {kid}", jwtToken?.Kid);
                logger?.LogInformation("ENC: {enc}", jwtToken?.Enc);
                logger?.LogInformation("ACTOR: {actor}", jwtToken?.Actor);
                logger?.LogInformation("ISSUER: {issuer}", jwtToken?.Issuer);
                logger?.LogInformation("ISSUED-AT: {issuedAt}", jwtToken?.IssuedAt);
                logger?.LogInformation("IS-SIGNED: {isSigned}", jwtToken?.IsSigned);
                logger?.LogInformation("CIPHERTEXT: {ciphertext}", jwtToken?.Ciphertext);
                logger?.LogInformation("AUTH-TAG: {authTag}", jwtToken?.AuthenticationTag);
                logger?.LogInformation("ENCODED-HEADER: {enHeader}", jwtToken?.EncodedHeader);
                logger?.LogInformation("ENCODED-PAYLOAD: {enPayload}", jwtToken?.EncodedPayload);
                logger?.LogInformation("ENCODED-SIGNATURE: {enSIgnature}", jwtToken?.EncodedSignature);
                logger?.LogInformation("ENCRYPTED-KEY: {enKey}", jwtToken?.EncryptedKey);
                // The header and payload are logged both encoded and decoded; decoding uses the
                // project's Base64UrlDecode extension on the encoded segment.
                logger?.LogInformation("DECODED-HEADER: {header}", jwtToken?.EncodedHeader?.Base64UrlDecode());
                logger?.LogInformation("DECODED-PAYLOAD: {payload}", jwtToken?.EncodedPayload?.Base64UrlDecode());
            }
        }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("BaseToken");
            stringBuilder.Append(" { ");
            // PrintMembers always returns true here, so a space always comes before the closing
            // brace, as in BaseToken { RawToken = abc, TokenStatus = Missing }.
            if (PrintMembers(stringBuilder))
            {
                stringBuilder.Append(' ');
            }
            stringBuilder.Append('}');
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Virtual so derived records can call it first and then add their own members after a
        /// comma. The return value signals that something was written.
        /// </summary>
        protected virtual bool PrintMembers(StringBuilder builder)
        {
            builder.Append("RawToken = ");
            builder.Append((object)RawToken);
            builder.Append(", TokenStatus = ");
            builder.Append(TokenStatus.ToString());
            return true;
        }
    }
}
