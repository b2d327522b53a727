/*
 * Names installer outcomes as 32-bit HRESULT values. Every member except ERROR_HASH_MISSMATCH has
 * the upper word 0x8007, the failure bit plus the Win32 facility, so its lower word is the plain
 * Win32 error number. Most members fall in the Windows Installer range 0x641 to 0x676, which is
 * 1601 to 1654 in decimal.
 */
namespace Solvelia.SSLVPN.CustomBootstrapper.Common {
    /// <summary>
    /// The enum is backed by uint because every value has the top bit set and would exceed
    /// int.MaxValue. An int HRESULT therefore matches only after an unchecked cast, e.g.
    /// unchecked((uint)-2147023293) is 0x80070643.
    /// </summary>
    enum ERROR_CODE : uint {
        ERROR_SUCCESS                     = 0x80070000,
        ERROR_INVALID_DATA                = 0x8007000D,
        ERROR_INVALID_PARAMETER           = 0x80070057,
        ERROR_CALL_NOT_IMPLEMENTED        = 0x80070078,
        ERROR_APPHELP_BLOCK               = 0x800704EB,
        ERROR_INSTALL_SERVICE_FAILURE     = 0x80070641,
        /// <summary>
        /// The lower word 0x642 is 1602 in decimal, the Win32 number for an install cancelled by
        /// the user.
        /// </summary>
        ERROR_INSTALL_USEREXIT            = 0x80070642,
        /// <summary>
        /// The lower word 0x643 is 1603 in decimal, the Win32 number for a fatal error during
        /// installation.
        /// </summary>
        ERROR_INSTALL_FAILURE             = 0x80070643,
        ERROR_INSTALL_SUSPEND             = 0x80070644,
        ERROR_UNKNOWN_PRODUCT             = 0x80070645,
        ERROR_UNKNOWN_FEATURE             = 0x80070646,
        ERROR_UNKNOWN_COMPONENT           = 0x80070647,
        ERROR_UNKNOWN_PROPERTY            = 0x80070648,
        ERROR_INVALID_HANDLE_STATE        = 0x80070649,
        ERROR_BAD_CONFIGURATION           = 0x8007064A,
        ERROR_INDEX_ABSENT                = 0x8007064B,
        ERROR_INSTALL_SOURCE_ABSENT       = 0x8007064C,
        ERROR_INSTALL_PACKAGE_VERSION     = 0x8007064D,
        ERROR_PRODUCT_UNINSTALLED         = 0x8007064E,
        ERROR_BAD_QUERY_SYNTAX            = 0x8007064F,
        ERROR_INVALID_FIELD               = 0x80070650,
        ERROR_INSTALL_ALREADY_RUNNING     = 0x80070652,
        ERROR_INSTALL_PACKAGE_OPEN_FAILED = 0x80070653,
        ERROR_INSTALL_PACKAGE_INVALID     = 0x80070654,
        ERROR_INSTALL_UI_FAILURE          = 0x80070655,
        ERROR_INSTALL_LOG_FAILURE         = 0x80070656,
        ERROR_INSTALL_LANGUAGE_UNSUPPORTED= 0x80070657,
        ERROR_INSTALL_TRANSFORM_FAILURE   = 0x80070658,
        ERROR_INSTALL_PACKAGE_REJECTED    = 0x80070659,
        ERROR_FUNCTION_NOT_CALLED         = 0x8007065A,
        ERROR_FUNCTION_FAILED             = 0x8007065B,
        ERROR_INVALID_TABLE               = 0x8007065C,
        ERROR_DATATYPE_MISMATCH           = 0x8007065D,
        ERROR_UNSUPPORTED_TYPE            = 0x8007065E,
        ERROR_CREATE_FAILED               = 0x8007065F,
        ERROR_INSTALL_TEMP_UNWRITABLE     = 0x80070660,
        ERROR_INSTALL_PLATFORM_UNSUPPORTED= 0x80070661,
        ERROR_INSTALL_NOTUSED             = 0x80070662,
        ERROR_PATCH_PACKAGE_OPEN_FAILED   = 0x80070663,
        ERROR_PATCH_PACKAGE_INVALID       = 0x80070664,
        ERROR_PATCH_PACKAGE_UNSUPPORTED   = 0x80070665,
        ERROR_PRODUCT_VERSION             = 0x80070666,
        ERROR_INVALID_COMMAND_LINE        = 0x80070667,
        ERROR_INSTALL_REMOTE_DISALLOWED   = 0x80070668,
        /// <summary>
        /// The lower word 0x669 is 1641 in decimal.
        /// </summary>
        ERROR_SUCCESS_REBOOT_INITIATED    = 0x80070669,
        ERROR_PATCH_TARGET_NOT_FOUND      = 0x8007066A,
        ERROR_PATCH_PACKAGE_REJECTED      = 0x8007066B,
        ERROR_INSTALL_TRANSFORM_REJECTED  = 0x8007066C,
        ERROR_INSTALL_REMOTE_PROHIBITED   = 0x8007066D,
        ERROR_PATCH_REMOVAL_UNSUPPORTED   = 0x8007066E,
        ERROR_UNKNOWN_PATCH               = 0x8007066F,
        ERROR_PATCH_NO_SEQUENCE           = 0x80070670,
        ERROR_PATCH_REMOVAL_DISALLOWED    = 0x80070671,
        ERROR_INVALID_PATCH_XML           = 0x80070672,
        ERROR_PATCH_MANAGED_ADVERTISED_PRODUCT = 0x80070673,
        ERROR_INSTALL_SERVICE_SAFEBOOT    = 0x80070674,
        ERROR_ROLLBACK_DISABLED           = 0x80070675,
        ERROR_INSTALL_REJECTED            = 0x80070676,
        /// <summary>
        /// The lower word 0xBC2 is 3010 in decimal, outside the 0x641 to 0x676 range of the members
        /// listed just above it.
        /// </summary>
        ERROR_SUCCESS_REBOOT_REQUIRED     = 0x80070BC2,
        /// <summary>
        /// The upper word 0x8009 puts this in facility 9, not the Win32 facility, so its lower word
        /// is not a Win32 error number.
        /// </summary>
        ERROR_HASH_MISSMATCH = 0x80091007,
    }
}
