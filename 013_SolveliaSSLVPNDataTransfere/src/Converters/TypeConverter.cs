/*
 * Static helpers that move secret text between SecureString, byte arrays and char arrays.
 * SecureStringToBytes copies the string into an unmanaged BSTR and reads bytes from it into a
 * managed array of the string's length. Once the BSTR is allocated, it is zeroed and freed in
 * finally. BytesToSecureString and CharToSecureString build a new SecureString one character per
 * element and return an empty one for null or empty input.
 */
using Solvelia.SSLVPN.DataTransfere.Utilities;
using System.Runtime.InteropServices;
using System.Security;

namespace Solvelia.SSLVPN.DataTransfere.Converters
{
    internal static class TypeConverter
    {
        /// <summary>
        /// Fills byteArray with secureString.Length bytes read from the BSTR; the pointer comes
        /// back through ref so the caller can free it even if copying throws.
        /// </summary>
        private unsafe static void SecureStringToByteArray(ref nint ptr, SecureString secureString, ref byte[] byteArray)
        {
            // Assigned before any copying, so the caller's finally sees the pointer once it
            // exists.
            ptr = Marshal.SecureStringToBSTR(secureString);

            byteArray = new byte[secureString.Length];
            byte* bstrBytes = (byte*)ptr;
            for (int i = 0; i < byteArray.Length; i++)
            {
                byteArray[i] = *bstrBytes++;
                *bstrBytes = *bstrBytes++;
            }
        }

        internal static byte[] SecureStringToBytes(ref SecureString? secureString, ref byte[] byteArray)
        {
            if (secureString is null)
            {
                // A null SecureString gives an empty array and leaves byteArray as it was.
                return Array.Empty<byte>();
            }

            IntPtr valuePtr = nint.Zero;
            try
            {
                byteArray = new byte[secureString.Length];
                SecureStringToByteArray(ref valuePtr, secureString, ref byteArray);

                return byteArray;
            }
            finally
            {
                // ZeroFreeBSTR overwrites the unmanaged copy with zeros before freeing it.
                if (valuePtr != nint.Zero)
                {
                    Marshal.ZeroFreeBSTR(valuePtr);
                }
            }
        }

        internal static SecureString BytesToSecureString(ref byte[] bytes)
        {
            if (bytes is null || bytes.Length == 0)
            {
                return new SecureString();
            }

            SecureString secureString = new SecureString();
            foreach (byte @byte in bytes)
            {
                // Each byte becomes the char with the same code, e.g. 0x41 becomes 'A'; bytes 0x80
                // to 0xFF map to U+0080 to U+00FF.
                secureString.AppendChar((char)@byte);
            }

            return secureString;
        }

        /// <summary>
        /// Copies the chars one by one into a new SecureString; the input array itself is not
        /// cleared here.
        /// </summary>
        internal static SecureString CharToSecureString(ref char[] chars)
        {
            if (chars is null || chars.Length == 0)
            {
                return new SecureString();
            }

            SecureString secureString = new SecureString();
            foreach (char chr in chars)
            {
                secureString.AppendChar(chr);
            }

            return secureString;
        }
    }
}
