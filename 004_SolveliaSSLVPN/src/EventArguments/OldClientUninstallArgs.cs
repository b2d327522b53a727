using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.EventArguments
{
    /// <summary>
    /// This class handles the arguments for uninstallation of old client.
    /// </summary>
    public class OldClientUninstallArgs
    {
        /// <summary>
        /// Defaults to the exception type, so an instance whose type is never set reports an
        /// exception.
        /// </summary>
        public OldClientUninstallMessageType UninstallMessageType { get; set; } = OldClientUninstallMessageType.OldClientUninstallExcpetion;

        public string AdditionalInfo { get; set; } = string.Empty;

        public OldClientUninstallArgs()
        {
        }
    }
}
