/*
 * Overwrites buffers that held sensitive data with zeros. Each method works in place, so every
 * reference to the same array, list or string sees the zeros. The nullable and list variants
 * return on null, while ClearByteArray expects a non-null array.
 */
using System.Runtime.InteropServices;

namespace Solvelia.SSLVPN.DataTransfere.Utilities
{
    internal static class DataWiper
    {
        /// <summary>
        /// Writes size zero bytes starting at position 0, e.g. size 12 overwrites bytes 0 to 11;
        /// callers pass the length they copied out with ToArray.
        /// </summary>
        internal static void ClearMemoryStream(ref MemoryStream memoryStream, int size)
        {
            if (memoryStream is null)
            { return; }

            byte[] zeroBytes = new byte[size];

            for (int i = 0; i < zeroBytes.Length; i++)
            { zeroBytes[i] = (byte)0x00; }

            memoryStream.Position = 0;
            memoryStream.Write(zeroBytes, 0, zeroBytes.Length);
        }

        internal static void ClearByteArray(ref byte[] bytes)
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = (byte)0;
            }
            Array.Clear(bytes);
        }

        internal static void ClearNullableByteArray(ref byte[]? bytes)
        {
            if (bytes is null)
            {
                return;
            }

            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = (byte)0;
            }
            Array.Clear(bytes);
        }

        /// <summary>
        /// Zeroes each element, then empties the list; Clear sets Count to 0.
        /// </summary>
        internal static void ClearByteList(ref List<byte> bytes)
        {
            if (bytes is null)
            {
                return;
            }

            for (int i = 0; i < bytes.Count; i++)
            {
                bytes[i] = (byte)0;
            }
            bytes.Clear();
        }

        internal static void ClearCharList(ref List<char> chars)
        {
            if (chars is null)
            {
                return;
            }

            for (int i = 0; i < chars.Count; i++)
            {
                chars[i] = default;
            }
            chars.Clear();
        }

        /// <summary>
        /// Leaves the array at its length with every element set to '\0'; the array is not
        /// shortened or released.
        /// </summary>
        internal static void ClearNullableChars(ref char[]? chars)
        {
            if (chars is null)
            {
                return;
            }

            for (int i = 0; i < chars.Length; i++)
            {
                chars[i] = default;
            }
        }

        /// <summary>
        /// Writes '\0' over the characters of this string instance in place, so every variable
        /// referring to that instance then sees zeros; the length stays the same.
        /// </summary>
        public static unsafe void ClearString(ref string plainText)
        {
            GCHandle gCHandle = GCHandle.Alloc(plainText, GCHandleType.Pinned);
            fixed (char* p = plainText)
            {
                for (int i = 0; i < plainText.Length; i++)
            { p[i] = '\0'; }
            };
            gCHandle.Free();
        }
    }
}
