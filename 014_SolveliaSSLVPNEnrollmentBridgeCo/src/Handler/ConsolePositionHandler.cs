/*
 * Thin static facade that forwards WPF handle setup, console hiding or showing, and silent
 * positioning to Kernel32Methods without logic of its own.
 */
using System.Runtime.Versioning;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.NativeMethods;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Handler
{
    [SupportedOSPlatform("Windows")]
    public static class ConsolePositionHandler
    {
        public static void InitWpfHandle(IntPtr intPtr)
        {
            Kernel32Methods.InitWpfHandle(intPtr);
        }

        /// <summary>
        /// Passing false shows the console again, as the reconnect replay does.
        /// </summary>
        public static void HideConsole(bool hide = true)
        {
            Kernel32Methods.HideConsole(hide);
        }

        public static void SetSilentConsolePosition()
        {
            Kernel32Methods.SetSilentConsolePosition();
        }
    }
}
