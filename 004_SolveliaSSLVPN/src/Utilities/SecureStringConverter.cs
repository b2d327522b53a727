using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using Solvelia.SSLVPN.Extensions;

namespace Solvelia.SSLVPN.Utilities;

/// <summary>
/// Converts between SecureString, plain strings and byte arrays; the plain copies made on the way
/// are wiped before returning.
/// </summary>
public static class SecureStringConverter
{
    /// <summary>
    /// A null or empty text gives an empty SecureString.
    /// </summary>
    public static SecureString ConvertToSecureString(this string? plainText)
    {
        var secureString = new SecureString();
        foreach (var c in plainText ?? string.Empty)
        {
            secureString.AppendChar(c);
        }
        return secureString;
    }

    /// <summary>
    /// A null SecureString gives an empty string.
    /// </summary>
    public static string ConvertToUnsecureString(this SecureString? secureString)
    {
        if (secureString == null || secureString.Length == 0)
        {
            return string.Empty;
        }

        var ptr = Marshal.SecureStringToGlobalAllocUnicode(secureString);
        try
        {
            return Marshal.PtrToStringUni(ptr, secureString.Length);
        }
        finally
        {
            Marshal.ZeroFreeGlobalAllocUnicode(ptr);
        }
    }

    /// <summary>
    /// The characters as UTF-16 bytes.
    /// </summary>
    public static byte[] SecureStringToBytes(SecureString secureString)
    {
        ArgumentNullException.ThrowIfNull(secureString);

        var bytes = new byte[secureString.Length * 2];
        var ptr = Marshal.SecureStringToGlobalAllocUnicode(secureString);
        try
        {
            Marshal.Copy(ptr, bytes, 0, bytes.Length);
            return bytes;
        }
        finally
        {
            Marshal.ZeroFreeGlobalAllocUnicode(ptr);
        }
    }

    /// <summary>
    /// The characters as UTF-8 bytes.
    /// </summary>
    public static byte[] SecureStringToUtf8Bytes(SecureString secureString)
    {
        ArgumentNullException.ThrowIfNull(secureString);

        var chars = new char[secureString.Length];
        var ptr = Marshal.SecureStringToGlobalAllocUnicode(secureString);
        try
        {
            Marshal.Copy(ptr, chars, 0, chars.Length);
            return Encoding.UTF8.GetBytes(chars);
        }
        finally
        {
            Marshal.ZeroFreeGlobalAllocUnicode(ptr);
            DataWiper.ClearCharArray(ref chars);
        }
    }

    /// <summary>
    /// Reads UTF-8 bytes into a SecureString and wipes the given array.
    /// </summary>
    public static SecureString BytesToSecureString(ref byte[]? bytes)
    {
        if (bytes == null)
        {
            return new SecureString();
        }

        var chars = Encoding.UTF8.GetChars(bytes);
        try
        {
            return new SecureString().AppendChars(ref chars);
        }
        finally
        {
            DataWiper.ClearNullableByteArray(ref bytes);
        }
    }
}
