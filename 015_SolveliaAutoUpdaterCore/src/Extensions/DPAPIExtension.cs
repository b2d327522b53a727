using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text;

namespace Solvelia.AutoUpdater.Core.Extensions
{
    /// <summary>
    /// Encrypts given strings using the Data Protection API (DPAPI) under scope <see cref="DataProtectionScope.CurrentUser"/>
    /// https://learn.microsoft.com/de-de/dotnet/api/system.security.cryptography.protecteddata.protect?view=windowsdesktop-8.0
    /// </summary>
    [SupportedOSPlatform("Windows")]
    public static class DPAPIExtension
    {
        /// <summary>
        /// Encrypt the given cleartext under scope <see cref="DataProtectionScope.CurrentUser"/>, decryptable by function <see cref="Unprotect(string,string)"/>
        /// </summary>
        /// <param name="clearText">The text to encrypt</param>
        /// <param name="optionalEntropy">An optional entropy passphrase, also passed to <see cref="Unprotect(string,string)"/></param>
        /// <returns>The encrypted and base64 encoded cleartext</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static string Protect(this string clearText, string? optionalEntropy = null)
        {
            //Use UTF8 only
            if (clearText == null)
            {
                // Null is rejected, while an empty string still encrypts.
                throw new ArgumentNullException(nameof(clearText));
            }

            // Unprotect decodes as UTF-8 too, so both sides must keep the same encoding or
            // non-ASCII text changes.
            var clearTextBytes = Encoding.UTF8.GetBytes(clearText);
            // Empty entropy is treated the same as none. Unprotect must receive the same entropy,
            // or ProtectedData.Unprotect throws CryptographicException.
            var optionalEntropyBytes =
                string.IsNullOrEmpty(optionalEntropy) ? null : Encoding.UTF8.GetBytes(optionalEntropy);

            //Encrypt
            var cipherBytes = ProtectedData.Protect(clearTextBytes, optionalEntropyBytes,
                DataProtectionScope.CurrentUser);

            //Convert to Base64, so we can write it to registry safely
            return Convert.ToBase64String(cipherBytes);
        }

        /// <summary>
        /// Decrypt a string created by <see cref="Protect(string,string)"/>
        /// </summary>
        /// <param name="encryptedText">The ciphertext</param>
        /// <param name="optionalEntropy">An optional entropy string</param>
        /// <returns>The clear text string</returns>
        public static string Unprotect(this string encryptedText, string? optionalEntropy = null)
        {
            // Throws FormatException for text that is not base64. Throws CryptographicException
            // for data protected by another user or with different entropy.
            if (encryptedText == null)
            {
                throw new ArgumentNullException(nameof(encryptedText));
            }

            //convert from base64=>binary
            var encryptedTextBytes = Convert.FromBase64String(encryptedText);
            var optionalEntropyBytes =
                string.IsNullOrEmpty(optionalEntropy) ? null : Encoding.UTF8.GetBytes(optionalEntropy);

            //decrypt and return encoded string
            var clearTextBytes =
                ProtectedData.Unprotect(encryptedTextBytes, optionalEntropyBytes, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(clearTextBytes);
        }
    }
}
