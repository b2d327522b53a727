/*
 * Holds the shared string constants for the bridge: registry names for a Windows custom URL
 * scheme, client install paths, URL parsing markers, command names, command-line switches, user
 * messages and a mutex identifier.
 */
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Common
{
    [SupportedOSPlatform("Windows")]
    public class ConstantValues
    {

        /// <summary>
        /// Equals the scheme in GENERAL_URL_PREFIX without "://", so the two must change together.
        /// </summary>
        public const string REGISTRY_BASE = "lorbevo";
        public const string REGISTRY_BASE_VALUE = "URL: Solvelia Enrollment Bridge";
        /// <summary>
        /// Together with DefaultIcon and Shell\open\command below, these follow the Windows
        /// registry layout for URL scheme handlers.
        /// </summary>
        public const string REGISTRY_URL_PROTOCOL = "URL Protocol";
        public const string REGISTRY_ICON = "DefaultIcon";
        public const string REGISTRY_SHELL = "Shell";
        public const string REGISTRY_SHELL_OPEN = "open";
        public const string REGISTRY_SHELL_COMMAND_KEY = "command";

        /// <summary>
        /// Relative path with no drive or root, so it must be joined to a base folder before use.
        /// </summary>
        public const string GENERAL_SOLVELIA_VPN_EXE_PATH = "Solvelia VPN Client\\Solvelia VPN Client.exe";
        public const string GENERAL_SOLVELIA_VPN_PATH = "Solvelia VPN Client";
        public const string GENERAL_BASE64_CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=-_";
        /// <summary>
        /// These two characters also end GENERAL_BASE64_CHARS.
        /// </summary>
        public const string GENERAL_BASE64_CONVERTED_CHARS = "-_";
        public const string GENERAL_URL_ARG_SEPERATOR = "##";
        public const string GENERAL_URL_PREFIX = "lorbevo://";
        public const string GENERAL_COMMAND_PAYLOADTYPE = "Command";

        public const string COMMAND_ENROLL = "ApplyEnrollTokenCommand";
        public const string COMMAND_MULTI_ENROLL = "MultiEnrollCommand";
        public const string COMMAND_NOTIMPLEMENTED = "NotImplementedCommand";

        public const string COMMAND_CMD_ENROLL_ARG = "/enroll";
        public const string COMMAND_CMD_SILENT_ARG_LONG = "/silent";
        /// <summary>
        /// Long and short spellings of the same silent switch.
        /// </summary>
        public const string COMMAND_CMD_SILENT_ARG_SHORT = "/s";

        public const string ARG_PROCESS_START = "/client";
        /// <summary>
        /// Every ARG_ and COMMAND_CMD_ switch here begins with this prefix.
        /// </summary>
        public const string ARG_START = "/";
        public const string ARG_DEVELOPMENT = "/dev";
        public const string ARG_ENROLLMENT_FORCE = "/force";

        public const string SOLVELIA_RED_OLD = "SOLVELIA_RED_OLD";
        public const string SOLVELIA_RED_NEW = "SOLVELIA_RED_NEW";

        public const string MESSAGE_ENROLLMENT_SUCCESS = "VPN Client successfully enrolled";
        public const string MESSAGE_ENROLLMENT_FAILED = "Enrollment failed";
        public const string MESSAGE_ENROLLMENT_INPROGRESS = "Enrollment is in progress...";
        public const string MESSAGE_EXIT = "The Application is shutting down...";
        
        public const string MUTEX_GUID = "4f7d75a9-2680-4755-bddd-1630e7e27a52";

    }
}
