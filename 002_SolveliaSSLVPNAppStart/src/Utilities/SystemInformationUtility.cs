namespace Solvelia.SSLVPN.AppStart.Utilities
{
    using System;

    /// <summary>
    /// Information about the machine the client runs on, for the start-up log line.
    /// </summary>
    internal static class SystemInformationUtility
    {
        /// <summary>
        /// Environment.MachineName can throw when the name cannot be read; then the name is empty.
        /// </summary>
        /// <returns>The <see cref="string"/>.</returns>
        public static string GetMachineName()
        {
            try
            {
                return Environment.MachineName;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
