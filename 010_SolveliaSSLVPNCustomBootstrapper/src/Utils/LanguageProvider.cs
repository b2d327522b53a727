/*
 * Reads a localized string from the assembly's resources. It picks the key by appending the
 * operating system's installed UI culture name, falls back to the de-DE variant, and turns each
 * semicolon into a line break.
 */
using System;
using System.Globalization;
using Solvelia.SSLVPN.CustomBootstrapper.Properties;
using WixToolset.Mba.Core;

namespace Solvelia.SSLVPN.CustomBootstrapper.Utils
{
    internal static class LanguageProvider
    {
        public static string GetString(string ressourceString)
        {
            try
            {
                // On an en-US system, "ERROR_SUCCESS" becomes "ERROR_SUCCESS.en-US". A missing key
                // yields null, so Replace throws and the catch retries with ".de-DE".
                return Resources.ResourceManager.GetString(ressourceString + "." + CultureInfo.InstalledUICulture.Name).Replace(";", "\n");
            }
            catch (Exception e)
            {                
                Console.WriteLine("Couldn't read langauge resources, exception: " + e.Message);
                return Resources.ResourceManager.GetString(ressourceString + ".de-DE").Replace(";", "\n");
            }
        }
    }
}
