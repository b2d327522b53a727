/*
 * Groups two enums whose members take implicit consecutive values starting at 0, and a class of
 * compile-time product strings.
 */
namespace Solvelia.SSLVPN.CustomBootstrapper.Common {
    public enum MSG_CODE {
        OPTIONS_TITLE = 0,
        OPTIONS_MESSAGE,
        OPTIONS_CHECKBOX_CONTENT,
        ERROR_UI_ERROR,
        ERROR_ENROLLMENT_FAILED,
        RESTART_REQUIRED
    }

    /// <summary>
    /// PackagePresent is 0, then Installation is 1 through Uninstallation at 4. Inserting a member
    /// shifts every later value.
    /// </summary>
    public enum SetupState {
        PackagePresent = 0,
        Installation,
        Upgrade,
        Repair,
        Uninstallation,
    }

    public static class ProductStrings {
        public const string INSTALLER_NAME              = "Solvelia VPN Client Setup";
        public const string INSTALLER_PROCESS_NAME      = "solvelia-vpn-<version>-<arch>.exe";

        public const string PRODUCT_NAME                = "Solvelia VPN Client";
        /// <summary>
        /// Concatenated at compile time into "Solvelia VPN Client.exe".
        /// </summary>
        public const string APPLICATION_EXE             = PRODUCT_NAME + ".exe";

        public const string WIKI_LINK                   = "https://wiki.vendor.example/VPN/VPN-Client";
        public const string CHANGELOG_LINK              = "https://wiki.vendor.example/VPN/Changelog";

        /// <summary>
        /// Same text as Constants.LICENSE_AGREED, held as a separate constant.
        /// </summary>
        public const string LICENSE_AGREED = "\nBy accepting these terms, you agree to the Solvelia Software License Agreement.\n" +
                                            "You can view the full license at: https://portal.vendor.example/sms-policy/windows/client/license-conditions\n";
    }
}
