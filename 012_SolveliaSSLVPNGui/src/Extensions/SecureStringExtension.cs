using System.Runtime.InteropServices;
using System.Security;

namespace Solvelia.SSLVPN.Gui.Extensions;

/// <summary>
/// Checks on secret inputs that read them without making them a plain string.
/// </summary>
public static class SecureStringExtension
{
    /// <summary>
    /// True when the input holds at least one character and only the digits 0 to 9.
    /// </summary>
    public static bool IsValidNummericSecureString(this SecureString? secureString)
    {
        if (secureString is null || secureString.Length == 0)
        {
            return false;
        }

        var pointer = Marshal.SecureStringToGlobalAllocUnicode(secureString);
        try
        {
            for (var i = 0; i < secureString.Length; i++)
            {
                if (!char.IsAsciiDigit((char)Marshal.ReadInt16(pointer, i * sizeof(char))))
                {
                    return false;
                }
            }

            return true;
        }
        finally
        {
            Marshal.ZeroFreeGlobalAllocUnicode(pointer);
        }
    }
}
