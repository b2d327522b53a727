using System.Security;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.Extensions
{
    /// <summary>
    /// This class contains extensions methods for working with SecureStrings.
    /// </summary>
    public static class SecureStringExtension
    {
        /// <summary>
        /// Appends the specified characters to a SecureString and clears the characters array afterwards.
        /// </summary>
        /// <param name="secureString">The SecureString object to append characters to. Can be null.</param>
        /// <param name="chars">The character array containing the characters to append.</param>
        /// <returns>The given SecureString followed by the specified characters, or an empty SecureString if none was given.</returns>
        public static SecureString AppendChars(this SecureString? secureString, ref char[] chars)
        {
            if (secureString == null)
            {
                return new SecureString();
            }

            try
            {
                // The caller's array is changed in place, because it is passed by ref.
                foreach (char item in chars)
                {
                    secureString.AppendChar(item);
                }

                return secureString;
            }
            finally
            {
                // Wiped in finally, so the characters are cleared even if AppendChar throws, for
                // example past the 65,536-character limit or on a read-only instance.
                DataWiper.ClearCharArray(ref chars);
            }
        }
    }
}
