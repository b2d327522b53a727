using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Linq;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Utilities;
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Core.Portable.Extensions
{
    /// <summary>
    /// Provides extension methods for encrypting and decrypting strings using AES algorithm.
    /// </summary>
    public static class AesCryptoExtension
    {
        #region Public-Methods

        /// <summary>
        /// Generates a hash from the specified password using SHA256.
        /// </summary>
        /// <param name="password">The password to generate the hash from.</param>
        /// <returns>The generated hash as a byte array.</returns>
        public static byte[] GenerateHash(ref SecureString password)
        {
            // Returns the 32-byte SHA-256 digest of the password bytes, used as the AES-256 key.
            // The password bytes are wiped in finally even if hashing throws.
            byte[]? passwordBytes = null;

            try
            {
                using (var sha256 = SHA256.Create())
                {
                    passwordBytes = SecureStringConverter.SecureStringToBytes(password);
                    return SHA256.HashData(passwordBytes);
                }
            }
            finally
            {
                DataWiper.ClearNullableByteArray(ref passwordBytes);
            }
        }

        /// <summary>
        /// Generates an Initialization Vector (IV) from the specified password.
        /// </summary>
        /// <param name="password">The password to generate the IV from.</param>
        /// <returns>The generated IV as a byte array.</returns>
        public static byte[] GenerateIV(ref SecureString password)
        {
            // Deterministic: the same password always gives the same IV. Decrypt depends on this
            // because no IV is stored with the ciphertext.
            byte[]? passwordBytes = null;
            byte[]? hashBytes = null;

            try
            {
                using (var sha256 = SHA256.Create())
                {
                    passwordBytes = SecureStringConverter.SecureStringToBytes(password);
                    hashBytes = SHA256.HashData(passwordBytes);

                    byte[] ivBytes = new byte[16];
                    // The IV is bytes 0 to 15 of the 32-byte digest, which is one AES block. The
                    // source always has 32 bytes, so the copy cannot overrun.
                    Array.Copy(hashBytes, ivBytes, 16);
                    return ivBytes;
                }
            }
            finally
            {
                DataWiper.ClearNullableByteArray(ref passwordBytes);
                // The digest is wiped as well because it holds the same bytes that GenerateHash
                // returns as the key.
                DataWiper.ClearNullableByteArray(ref hashBytes);
            }
        }

        /// <summary>
        /// Encrypts the specified plain text using AES encryption.
        /// </summary>
        /// <param name="plainText">The string to be encrypted.</param>
        /// <param name="password">The password used for key and IV generation.</param>
        /// <returns>The encrypted string.</returns>
        public static string Encrypt(this string plainText, ref SecureString password)
        {
            // Output is Base64 of the ciphertext alone, using the Aes.Create() defaults of CBC
            // with PKCS7 padding. Example: "hello" is 5 bytes, padded to 16, giving 24 Base64
            // characters. An empty string still yields one 16-byte padding block.
            byte[]? plainBytes = null;
            byte[]? key = null;
            byte[]? iv = null;

            MemoryStream? memoryStream = null;

            try
            {
                key = GenerateHash(ref password);
                iv = GenerateIV(ref password);

                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Key = key;
                    aesAlg.IV = iv;

                    plainBytes = Encoding.UTF8.GetBytes(plainText);

                    ICryptoTransform encryptor = aesAlg.CreateEncryptor();
                    memoryStream = new MemoryStream();

                    // leaveOpen keeps memoryStream alive after cryptoStream is disposed, so
                    // finally can wipe its buffer before disposing it.
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write, leaveOpen: true))
                    {
                        cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                        // Writes the final padded block. ToArray called before this would miss the
                        // last block.
                        cryptoStream.FlushFinalBlock(); // Sicherstellen, dass alle Daten geschrieben werden

                        return Convert.ToBase64String(memoryStream.ToArray()); // Verschlüsselte Daten zurückgeben
                    }
                }
            }
            finally
            {
                DataWiper.ClearNullableByteArray(ref plainBytes);
                DataWiper.ClearNullableByteArray(ref key);
                DataWiper.ClearNullableByteArray(ref iv);
                // Capacity is passed rather than Length because the stream's internal buffer can
                // be larger than the bytes written.
                DataWiper.ClearMemoryStream(ref memoryStream, memoryStream?.Capacity ?? 0);

                memoryStream?.Dispose();
            }
        }

        /// <summary>
        /// Decrypts the specified encrypted text using AES decryption.
        /// </summary>
        /// <param name="encryptedText">The string to be decrypted.</param>
        /// <param name="password">The password used for key and IV generation.</param>
        /// <returns>The decrypted string.</returns>
        public static string Decrypt(this string encryptedText, ref SecureString password)
        {
            // Non-Base64 input throws FormatException. A wrong password normally throws
            // CryptographicException at the padding check. The buffers are wiped in finally either
            // way.
            byte[]? encryptedBytes = null;
            byte[]? key = null;
            byte[]? iv = null;

            MemoryStream? memoryStream = null;

            try
            {
                key = GenerateHash(ref password);
                iv = GenerateIV(ref password);

                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Key = key;
                    aesAlg.IV = iv;

                    encryptedBytes = Convert.FromBase64String(encryptedText);

                    ICryptoTransform decryptor = aesAlg.CreateDecryptor();
                    memoryStream = new MemoryStream(encryptedBytes);

                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read, leaveOpen: true))
                    {
                        // StreamReader decodes as UTF-8 by default, matching
                        // Encoding.UTF8.GetBytes in Encrypt.
                        using (StreamReader streamReader = new StreamReader(cryptoStream))
                        {
                            return streamReader.ReadToEnd(); // Entschlüsselte Daten zurückgeben
                        }
                    }
                }
            }
            finally
            {
                DataWiper.ClearNullableByteArray(ref encryptedBytes);
                DataWiper.ClearNullableByteArray(ref key);
                DataWiper.ClearNullableByteArray(ref iv);
                DataWiper.ClearMemoryStream(ref memoryStream, memoryStream?.Capacity ?? 0);

                memoryStream?.Dispose();
            }
        }

        /// <summary>
        /// Encrypts the specified plain text using AES encryption.
        /// </summary>
        /// <param name="secureString">The string to be encrypted.</param>
        /// <param name="password">The password used for key and IV generation.</param>
        /// <returns>The encrypted string.</returns>
        public static string EncryptFromSecureString(this SecureString secureString, ref SecureString password)
        {
            // DecryptToSecureString reads the plaintext back with a UTF-8 StreamReader. The bytes
            // from SecureStringToBytes must decode the same way for the value to round-trip.
            byte[]? secureBytes = null;
            byte[]? key = null;
            byte[]? iv = null;

            MemoryStream? memoryStream = null;

            try
            {
                key = GenerateHash(ref password);
                iv = GenerateIV(ref password);

                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Key = key;
                    aesAlg.IV = iv;

                    secureBytes = SecureStringConverter.SecureStringToBytes(secureString);

                    ICryptoTransform encryptor = aesAlg.CreateEncryptor();
                    memoryStream = new MemoryStream();

                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write, leaveOpen: true))
                    {
                        cryptoStream.Write(secureBytes, 0, secureBytes.Length);
                        cryptoStream.FlushFinalBlock(); // Sicherstellen, dass alle Daten geschrieben werden

                        return Convert.ToBase64String(memoryStream.ToArray()); // Verschlüsselte Daten zurückgeben
                    }
                }
            }
            finally
            {
                DataWiper.ClearNullableByteArray(ref secureBytes);
                DataWiper.ClearNullableByteArray(ref key);
                DataWiper.ClearNullableByteArray(ref iv);
                DataWiper.ClearMemoryStream(ref memoryStream, memoryStream?.Capacity ?? 0);

                memoryStream?.Dispose();
            }
        }

        /// <summary>
        /// Decrypts the specified encrypted text using AES decryption.
        /// </summary>
        /// <param name="encryptedText">The string to be decrypted.</param>
        /// <param name="password">The password used for key and IV generation.</param>
        /// <returns>The decrypted string.</returns>
        public static SecureString DecryptToSecureString(this string encryptedText, ref SecureString password)
        {
            byte[]? encryptedBytes = null;
            byte[]? key = null;
            byte[]? iv = null;
            MemoryStream? memoryStream = null;

            try
            {
                key = GenerateHash(ref password);
                iv = GenerateIV(ref password);

                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Key = key;
                    aesAlg.IV = iv;

                    encryptedBytes = Convert.FromBase64String(encryptedText);

                    ICryptoTransform decryptor = aesAlg.CreateDecryptor();
                    memoryStream = new MemoryStream(encryptedBytes);

                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read, leaveOpen: true))
                    {
                        using (StreamReader streamReader = new StreamReader(cryptoStream))
                        {
                            return SecureStringConverter.ConvertToSecureString(streamReader.ReadToEnd()); // Entschlüsselte Daten zurückgeben
                        }
                    }
                }
            }
            finally
            {
                DataWiper.ClearNullableByteArray(ref encryptedBytes);
                DataWiper.ClearNullableByteArray(ref key);
                DataWiper.ClearNullableByteArray(ref iv);
                DataWiper.ClearMemoryStream(ref memoryStream, memoryStream?.Capacity ?? 0);

                memoryStream?.Dispose();
            }
        }

        /// <summary>
        /// Protects or unprotects the properties of the specified object using AES encryption.
        /// </summary>
        /// <typeparam name="TObject">The type of the object.</typeparam>
        /// <param name="obj">The object whose properties are to be protected or unprotected.</param>
        /// <param name="password">The password to be used for AES encryption.</param>
        /// <param name="protect">A boolean value indicating whether to protect the properties (true) or unprotect them (false).</param>
        /// <param name="ignoreProperties">An optional array of property names to ignore during the protection/unprotection process.</param>
        public static void AesProtectUnprotectProperties<TObject>(this TObject obj, ref SecureString password, bool protect, params string[] ignoreProperties)
        {
            // Uses typeof(TObject), the compile-time type, so properties declared only on a
            // derived runtime type are not visited.
            PropertyInfo[] properties = typeof(TObject).GetProperties();

            foreach (var property in properties)
            {
                // Ignore listed properties
                if (ignoreProperties != null && ignoreProperties.Contains(property.Name))
                {
                    continue;
                }

                object? propertyValue = property.GetValue(obj);

                // Only if there is an actual value
                if (propertyValue != null)
                {
                    // Each visited property with a non-empty value is replaced by a string. It
                    // must therefore be a writable string property, or SetValue throws; for
                    // example, an int value of 5 becomes text that cannot be assigned back.
                    string? propertyValueString = Convert.ToString(propertyValue);

                    // Null and empty values are left as they are, so they round-trip unchanged
                    // without being encrypted.
                    if (!string.IsNullOrEmpty(propertyValueString))
                    {
                        string protectedValue = protect ? Encrypt(propertyValueString, ref password) : Decrypt(propertyValueString, ref password);
                        property.SetValue(obj, protectedValue);
                    }
                }
            }
        }

        /// <summary>
        /// Unportects the sensitive properties of a source ConnectionDTO object and sets them as SecureString in the destination ConnectionSafeDTO object.
        /// </summary>
        /// <param name="password">The password used for encryption.</param>
        /// <param name="source">The source ConnectionDTO object.</param>
        /// <param name="destination">The destination ConnectionSafeDTO object.</param>
        public static void AesUnportectToSecureStringObject(ref SecureString password, ConnectionDTO source, ConnectionSafeDTO destination)
        {
            if (source is null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (destination is null)
            {
                throw new ArgumentNullException(nameof(destination));
            }

            // Id is copied without decryption. The loop skips Id and Version.
            destination.Id = source.Id;

            var sourceProperties = typeof(ConnectionDTO).GetProperties();
            var destinationProperties = typeof(ConnectionSafeDTO).GetProperties();

            foreach (var dtoProperty in sourceProperties)
            {
                if (dtoProperty.Name is "Id" or "Version")
                {
                    continue;
                }

                // Properties are matched by name only. Destination properties with no source of
                // the same name keep their current values.
                var safeDtoProperty = destinationProperties.FirstOrDefault(p => p.Name == dtoProperty.Name);

                if (safeDtoProperty != null)
                {
                    var value = dtoProperty.GetValue(source);

                    if (value != null)
                    {
                        // The destination property type decides the conversion: SecureString,
                        // string, or List<string> parsed from decrypted JSON. An empty encrypted
                        // string is skipped, leaving the destination value untouched.
                        if (safeDtoProperty.PropertyType == typeof(SecureString) && value is string encryptedString)
                        {
                            if (string.IsNullOrEmpty(encryptedString))
                            {
                                continue;
                            }

                            SecureString decryptedValue = encryptedString.DecryptToSecureString(ref password);

                            safeDtoProperty.SetValue(destination, decryptedValue);
                            continue;
                        }

                        if (safeDtoProperty.PropertyType == typeof(string) && value is string encryptedtString)
                        {
                            if (string.IsNullOrEmpty(encryptedtString))
                            {
                                continue;
                            }

                            string decryptedValue = encryptedtString.Decrypt(ref password);

                            safeDtoProperty.SetValue(destination, decryptedValue);
                            continue;
                        }

                        if (safeDtoProperty.PropertyType == typeof(List<string>) && value is string encryptedList)
                        {
                            if (string.IsNullOrEmpty(encryptedList))
                            {
                                continue;
                            }

                            string decryptedValue = encryptedList.Decrypt(ref password);

                            // The decrypted text is the JSON array that
                            // AesPortectToSecureStringObject serialized before encrypting.
                            safeDtoProperty.SetValue(destination, JsonConvert.DeserializeObject<List<string>>(decryptedValue));
                            continue;
                        }

                        // Values of any other type are copied as stored. The destination property
                        // must accept that type, or SetValue throws.
                        safeDtoProperty.SetValue(destination, value);
                    }
                }
            }
        }

        /// <summary>
        /// Protects the sensitive properties of a source ConnectionSafeDTO object using AES encryption.
        /// </summary>
        /// <param name="password">The password used for encryption.</param>
        /// <param name="source">The source ConnectionSafeDTO object.</param>
        /// <param name="destination">The destination ConnectionDTO object.</param>
        public static void AesPortectToSecureStringObject(ref SecureString password, ConnectionSafeDTO source, ConnectionDTO destination)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (destination == null)
            {
                throw new ArgumentNullException(nameof(destination));
            }

            // Id and Version are copied without encryption so they stay readable in storage.
            destination.Id = source.Id;
            destination.Version = source.Version;

            var safeDtoProperties = typeof(ConnectionSafeDTO).GetProperties();
            var dtoProperties = typeof(ConnectionDTO).GetProperties();

            foreach (var safeDtoProperty in safeDtoProperties)
            {
                if (safeDtoProperty.Name is "Id" or "Version")
                {
                    continue;
                }

                var dtoProperty = dtoProperties.FirstOrDefault(p => p.Name == safeDtoProperty.Name);

                if (dtoProperty != null)
                {
                    var value = safeDtoProperty.GetValue(source);

                    if (value != null)
                    {
                        if (safeDtoProperty.PropertyType == typeof(SecureString) && value is SecureString secureString)
                        {
                            // An empty SecureString is skipped, so the destination keeps its
                            // previous value instead of being cleared.
                            if (secureString.Length == 0)
                            {
                                continue;
                            }

                            string encryptedValue = secureString.EncryptFromSecureString(ref password);
                            dtoProperty.SetValue(destination, encryptedValue);
                            continue;
                        }

                        if (safeDtoProperty.PropertyType == typeof(string) && value is string noneSecureString)
                        {
                            if (string.IsNullOrEmpty(noneSecureString))
                            {
                                continue;
                            }

                            string encryptedValue = noneSecureString.Encrypt(ref password);
                            dtoProperty.SetValue(destination, encryptedValue);
                            continue;
                        }

                        // Unlike empty strings, an empty list is still stored: "[]" is encrypted
                        // like any other JSON.
                        if (safeDtoProperty.PropertyType == typeof(List<string>) && value is List<string> list)
                        {
                            dtoProperty.SetValue(destination, JsonConvert.SerializeObject(list).Encrypt(ref password));
                            continue;
                        }

                        // Other types are copied as they are, so the ConnectionDTO property of the
                        // same name must have a compatible type.
                        dtoProperty.SetValue(destination, value);
                    }
                }
            }
        }

        #endregion Public-Methods
    }
}
