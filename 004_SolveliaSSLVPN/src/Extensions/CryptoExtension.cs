/*
 * Encrypts and decrypts strings and SecureStrings with Windows DPAPI in the current-user scope and
 * passes ciphertext around as Base64. The SecureString pair goes through UTF-8 byte buffers that
 * are wiped in finally blocks. The plain-string pair is what ProtectUnprotectProperties and the
 * registry extensions call. Data protected by one Windows user can only be unprotected by the same
 * user, and the optional entropy must match on both sides.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.Versioning;
using System.Security;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.Extensions
{
    /// <summary>
    /// This class contains extensions methods for encryption and decryption using the Windows Data Protection API (DPAPI).
    /// </summary>
    [SupportedOSPlatform("Windows")]
    public static class CryptoExtension
    {
        /// <summary>
        /// Encrypts a SecureString using the DPAPI and returns the encrypted data as a Base64-encoded string.
        /// </summary>
        /// <param name="secureString">The SecureString to encrypt.</param>
        /// <param name="optionalEntropy">Optional entropy to use during encryption.</param>
        /// <returns>The encrypted data as a Base64-encoded string.</returns>
        public static string ProtectFromSecureString(this SecureString secureString, string? optionalEntropy = null)
        {
            if (secureString == null)
            {
                throw new ArgumentNullException(nameof(secureString));
            }

            byte[]? secureStringBytes = null;
            byte[]? encryptedBytes = null;

            try
            {
                secureStringBytes = SecureStringConverter.SecureStringToUtf8Bytes(secureString);

                // A null or empty entropy string means no entropy, so the two are interchangeable.
                // Any other value must be passed again unchanged to decrypt.
                byte[]? entropy = string.IsNullOrEmpty(optionalEntropy) ? null : Encoding.UTF8.GetBytes(optionalEntropy);

                encryptedBytes = ProtectedData.Protect(secureStringBytes, entropy, DataProtectionScope.CurrentUser);

                return Convert.ToBase64String(encryptedBytes);
            }
            finally
            {
                // Runs whether Protect succeeds or throws, so the plaintext bytes and the
                // ciphertext buffer are both wiped after the Base64 string has been built.
                DataWiper.ClearNullableByteArray(ref encryptedBytes);
                DataWiper.ClearNullableByteArray(ref secureStringBytes);
            }
        }

        public static SecureString UnprotectToSecureString(this string encryptedText, string? optionalEntropy = null)
        {
            if (encryptedText == null)
            {
                throw new ArgumentNullException(nameof(encryptedText));
            }

            byte[]? decryptedBytes = null;
            byte[]? encryptedBytes = null;

            try
            {
                // Throws FormatException for text that is not Base64. ProtectedData.Unprotect
                // throws CryptographicException for a different user or mismatched entropy.
                encryptedBytes = Convert.FromBase64String(encryptedText);

                byte[]? entropy = string.IsNullOrEmpty(optionalEntropy) ? null : Encoding.UTF8.GetBytes(optionalEntropy);

                decryptedBytes = ProtectedData.Unprotect(encryptedBytes, entropy, DataProtectionScope.CurrentUser);

                // The buffer is passed by ref, and the finally block still wipes whatever
                // decryptedBytes refers to afterwards.
                var result = SecureStringConverter.BytesToSecureString(ref decryptedBytes);

                return result;
            }
            finally
            {
				DataWiper.ClearNullableByteArray(ref encryptedBytes);
				DataWiper.ClearNullableByteArray(ref decryptedBytes);
            }
        }

        public static string Protect(this string clearText, string? optionalEntropy = null)
        {
            if (clearText == null)
            {
                throw new ArgumentNullException(nameof(clearText));
            }

            byte[] bytesToEncrypt = Encoding.UTF8.GetBytes(clearText);

            byte[]? entropy = string.IsNullOrEmpty(optionalEntropy) ? null : Encoding.UTF8.GetBytes(optionalEntropy);

            return Convert.ToBase64String(ProtectedData.Protect(bytesToEncrypt, entropy, DataProtectionScope.CurrentUser));
        }

        public static string Unprotect(this string encryptedText, string? optionalEntropy = null)
        {
            if (encryptedText == null)
            {
                throw new ArgumentNullException(nameof(encryptedText));
            }

            byte[] bytesToDecrypt = Convert.FromBase64String(encryptedText);

            byte[]? entropy = string.IsNullOrEmpty(optionalEntropy) ? null : Encoding.UTF8.GetBytes(optionalEntropy);

            // Failed decryption throws rather than returning null, so callers see an exception.
            byte[] decryptedBytes = ProtectedData.Unprotect(bytesToDecrypt, entropy, DataProtectionScope.CurrentUser);

            return Encoding.UTF8.GetString(decryptedBytes);
        }

        /// <summary>
        /// Reflects over the public properties of the compile-time type TObject, not the runtime
        /// type. Each non-empty value is converted to text, encrypted or decrypted, and written
        /// back as a string, so only string-typed properties accept the result and others make
        /// SetValue throw. Names in ignoreProperties are skipped, and a null or empty list
        /// processes every property.
        /// </summary>
        public static void ProtectUnprotectProperties<TObject>(this TObject obj, bool protect, params string[] ignoreProperties)
        {
            foreach (PropertyInfo property in typeof(TObject).GetProperties())
            {
                if (ignoreProperties == null || !ignoreProperties.Contains(property.Name))
                {
                    object? value = property.GetValue(obj);

                    if (value == null)
                    {
                        continue;
                    }

                    string? stringValue = Convert.ToString(value);
                    if (!string.IsNullOrEmpty(stringValue))
                    {
                        string? encryptedValue = protect ? stringValue.Protect() : stringValue.Unprotect();

                        property.SetValue(obj, encryptedValue);
                    }
                }
            }
        }
    }
}
