using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Solvelia.SSLVPN.Utilities;

public static class DataWiper
{
    /// <summary>
    /// Overwrites the start of a MemoryStream with the given number of zeros.
    /// </summary>
    public static void ClearMemoryStream(ref MemoryStream memoryStream, int size)
    {
        if (memoryStream == null)
            return;

        // Only the first size bytes are zeroed. Data past that point stays, and a size larger than
        // the stream makes the stream longer.
        byte[] buffer = new byte[size];
        for (int i = 0; i < buffer.Length; i++)
            buffer[i] = 0;

        if (memoryStream != null)
        {
            memoryStream.Position = 0;
            memoryStream.Write(buffer, 0, buffer.Length);
        }
    }

    public static void ClearMemoryStream(ref MemoryStream memoryStream)
    {
        if (memoryStream == null)
            return;

        // Allocate a buffer as large as the stream
        byte[] buffer = new byte[memoryStream.Length];
        for (int i = 0; i < buffer.Length; i++)
            buffer[i] = 0;

        if (memoryStream != null)
        {
            memoryStream.Position = 0;
            memoryStream.Write(buffer, 0, buffer.Length);
        }
    }

    /// <summary>
    /// Overwrites a byte array with zeros and clears it.
    /// </summary>
    public static void ClearByteArray(ref byte[] byteArray)
    {
        // Throws on a null array. Use ClearNullableByteArray when the array may be null.
        for (int i = 0; i < byteArray.Length; i++)
            byteArray[i] = 0;
        Array.Clear(byteArray, 0, byteArray.Length);
    }

    /// <summary>
    /// Overwrites a nullable byte array with zeros and clears it if not null.
    /// </summary>
    public static void ClearNullableByteArray(ref byte[]? byteArray)
    {
        if (byteArray == null)
            return;

        for (int i = 0; i < byteArray.Length; i++)
            byteArray[i] = 0;
        Array.Clear(byteArray, 0, byteArray.Length);
    }

    /// <summary>
    /// Overwrites a string in memory by pinning it and zeroing each character.
    /// </summary>
    public static void ClearString(ref string plainText)
    {
        // Zeroing changes the string in place, which breaks the rule that strings cannot change.
        // Interned or shared strings become empty everywhere they are used.
        GCHandle handle = GCHandle.Alloc(plainText, GCHandleType.Pinned);

        unsafe
        {
            fixed (char* ptr = plainText)
            {
                for (int i = 0; i < plainText.Length; i++)
                {
                    ptr[i] = '\0';
                }
            }
        }

        handle.Free();
    }

    /// <summary>
    /// Overwrites a character array with null characters and clears it.
    /// </summary>
    public static void ClearCharArray(ref char[] charArray)
    {
        for (int i = 0; i < charArray.Length; i++)
            charArray[i] = '\0';
        Array.Clear(charArray, 0, charArray.Length);
    }

    /// <summary>
    /// Overwrites a nullable character array with null characters and clears it if not null.
    /// </summary>
    public static void ClearNullableCharArray(ref char[]? charArray)
    {
        // An empty array returns early because there is nothing to clear.
        if (charArray == null || charArray.Length == 0)
            return;

        for (int i = 0; i < charArray.Length; i++)
            charArray[i] = '\0';
        Array.Clear(charArray, 0, charArray.Length);
    }

    /// <summary>
    /// Clears a list and resets its capacity.
    /// </summary>
    public static void ClearList<T>(ref List<T> list)
    {
        if (list == null)
            return;

        for (int i = 0; i < list.Count; i++)
            list[i] = default(T);

        list.Clear();
        // Setting the capacity to 0 releases the backing array, so the cleared slots are no longer
        // referenced.
        list.Capacity = 0;
    }

    /// <summary>
    /// Attempts to clear an array using Array.Clear safely, suppressing errors.
    /// </summary>
    public static void ClearArraySafe(ref Array array)
    {
        try
        {
            // Any exception is swallowed, including a null array, so the caller cannot tell
            // whether anything was cleared.
            Array.Clear(array, 0, array.Length);
        }
        catch
        {
            // Ignored
        }
    }
}
