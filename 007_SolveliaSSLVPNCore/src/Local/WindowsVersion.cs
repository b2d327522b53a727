using System;
using System.Runtime.InteropServices;

namespace Solvelia.SSLVPN.Core.Local
{
    public static class WindowsVersion
    {
        /// <summary>
        /// Check whether windows 11 is available or not.
        /// </summary>
        /// <returns>bool</returns>
        public static bool IsWindows11()
        {
            // Windows 11 still reports major version 10, so build 22000 or later is what marks it.
            // Environment.OSVersion reports the true version on .NET 5 and later.
            return RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && Environment.OSVersion.Version >= new Version(10, 0, 22000, 0);
        }
    }
}
