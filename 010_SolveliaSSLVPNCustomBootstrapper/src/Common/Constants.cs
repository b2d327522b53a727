/*
 * Strings shared across the installer: product and process names, a relative config folder,
 * culture names, a registry key name, and a long run of identifier strings for titles, buttons and
 * messages. All except INDEX_CONTENT and SERVICENAME are const, so their values are copied into
 * every caller at build time.
 */
namespace Solvelia.SSLVPN.CustomBootstrapper.Common {
    internal static class Constants {
        /// <summary>
        /// This is a verbatim string, so the backslash is literal; the value is a relative path of
        /// two segments with no leading separator.
        /// </summary>
        public const string CONFIG_FOLDER_NAME = @"data\config";
        public const string PRODUCTNAME = "Solvelia VPN Client";
        public const string PROCESSNAME = "Solvelia VPN Client";

        public const string INDEX_TITLE = "Setup";
        /// <summary>
        /// This is an interpolated string with no holes, which C# accepts as a const; its value
        /// equals PRODUCTNAME.
        /// </summary>
        public const string INDEX_HEADER = $"Solvelia VPN Client";

        public const string CULTURE_DE = "de-DE";
        public const string CULTURE_EN = "en-US";

        public const string PROGRESS_TITLE = "Setup-Status";

        /// <summary>
        /// This is a key name only, with no hive prefix.
        /// </summary>
        public const string REG_KEY_BASE = @"SOFTWARE";
        public const string UPDATE_VALUE = "Updated";

        /// <summary>
        /// From here on, most values are identifier strings without spaces, and some differ from
        /// their constant's name. For example, WAITING_FOR_SETUP holds WaitingForInstall, so search
        /// by value as well as by name.
        /// </summary>
        public const string ERROR_PAGE_TITLE_INFO = "ErrorPageTitleInfo";
        public const string ERROR_PAGE_TITLE_WARN = "ErrorPageTitleWarning";
        public const string ERROR_PAGE_TITLE_ERROR = "ErrorPageTitleError";

        public const string CLIENT_RUNNING = "ClientRunningMsg";
        public const string INFO_EVERYTHING_UP_TO_DATE = "UpToDateMsg";
        public const string ERROR_ARCHITECTURE = "Architecturex64Error";

        public const string ERROR_DOWNLOAD_SOURCE = "ErrorDownloadSourceMsg";

        public const string LICENSE_TITLE = "LicenseTitle";
        public const string LICENSE_CHECKBOX = "LicenseCheckbox";

        public const string PRIVACY_TITLE = "PrivacyTitle";
        public const string PRIVACY_CHECKBOX = "PrivacyCheckbox";

        public const string CANCEL_BUTTON = "CancelButton";
        public const string BACK_BUTTON = "BackButton";
        public const string NEXT_BUTTON = "NextButton";
        public const string INSTALL_BUTTON = "InstallButton";
        public const string UPGRADE_BUTTON = "UpgradeButton";
        public const string REPAIR_BUTTON = "RepairButton";
        public const string UNINSTALL_BUTTON = "UninstallButton";
        public const string CLOSE_BUTTON = "CloseButton";

        /// <summary>
        /// This is a static field rather than a const, so callers read it at run time and it cannot
        /// appear where C# demands a constant.
        /// </summary>
        public static string INDEX_CONTENT = "IndexContent";

        public const string INSTALL_PROGRESS_CONTENT = "InstallProgressContent";
        public const string INSTALL_PROGRESS_INFO = "InstallProgressInfo";

        public const string UPGRADE_INDEX_CONTENT_STATUS = "IndexUpgradeContent";
        public const string UPGRADE_INDEX_CONTENT_INFO = "IndexUpgradeContentInfo";
        public const string UPGRADE_INDEX_CONTENT_FROM = "IndexUpgradeContentFrom";
        public const string UPGRADE_INDEX_CONTENT_TO = "IndexUpgradeContentTo";
        public const string UPGRADE_INDEX_CONTENT_FOOTER = "IndexUpgradeContentFooter";

        public const string UPGRADE_PROGRESS_CONTENT = "UpgradeProgressContent";
        public const string UPGRADE_PROGRESS_INFO = "UpgradeProgressInfo";

        public const string MODIFY_PROGRESS_CONTENT = "ModifyProgressContent";
        public const string MODIFY_PROGRESS_INFO = "ModifyProgressInfo";

        public const string PROGRESS_ISPROGRESSING = "InProgressInfo";
        public const string WAITING_FOR_UNINSTALL = "WaitingForUninstall";
        public const string WAITING_FOR_SETUP = "WaitingForInstall";

        /// <summary>
        /// The text starts and ends with a newline. ProductStrings.LICENSE_AGREED holds identical
        /// text as a separate constant, so editing one leaves the other unchanged.
        /// </summary>
        public const string LICENSE_AGREED = "\nBy accepting these terms, you agree to the Solvelia Software License Agreement.\n" +
                                            "You can view the full license at: https://portal.vendor.example/sms-policy/windows/client/license-conditions\n";

        /// <summary>
        /// This is also a static field, not a const. Its value is PRODUCTNAME followed by "
        /// Service".
        /// </summary>
        public static string SERVICENAME = "Solvelia VPN Client Service";
    }
}
