/*
 * Gives initializers the entry assembly's version as Major.Minor.Build.
 */
namespace Solvelia.SSLVPN.AppStart.Initializers
{
    using System;
    using System.Reflection;

    /// <summary>
    /// Defines the <see cref="InitializerBase" />.
    /// </summary>
    internal abstract class InitializerBase
    {
        /// <summary>
        /// The GetProductVerion.
        /// </summary>
        /// <returns>The <see cref="string"/>.</returns>
        protected static string GetProductVerion()
        {
            try
            {
                Version version = Assembly.GetEntryAssembly()?.GetName().Version;
                return $"{version?.Major}.{version?.Minor}.{version?.Build}";
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
