/*
 * Reports whether a string decodes as Base64 by attempting the decode; any exception, including
 * the one for null input, gives false.
 */
namespace Solvelia.SSLVPN.CustomBootstrapper.Extensions {
    internal static class Base64Extension {
        public static bool IsBase64String (this string input) {
            try {
                Convert.FromBase64String(input);
                return true;
            }
            catch (Exception) {
                return false;
            }
        }
    }
}
