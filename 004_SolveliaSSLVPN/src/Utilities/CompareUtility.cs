/*
 * Compares two SecureString values by converting both to byte arrays, checking them with
 * SequenceEqual, and then wiping both arrays.
 */
using System;
using System.Linq;
using System.Security;

namespace Solvelia.SSLVPN.Utilities;

public static class CompareUtility
{
    public static bool CompareSecureStringBytes(SecureString fistString, SecureString secondString)
    {
        ArgumentNullException.ThrowIfNull(secondString);

        // Declared before the try so the finally block can wipe whichever arrays exist, even if
        // the second conversion throws.
        byte[]? bytesFirst = null;
        byte[]? bytesSecond = null;

        try
        {
            bytesFirst = SecureStringConverter.SecureStringToBytes(fistString);
            bytesSecond = SecureStringConverter.SecureStringToBytes(secondString);

            return bytesFirst.SequenceEqual(bytesSecond);
        }
        finally
        {
            DataWiper.ClearNullableByteArray(ref bytesFirst);
            DataWiper.ClearNullableByteArray(ref bytesSecond);
        }
    }
}
