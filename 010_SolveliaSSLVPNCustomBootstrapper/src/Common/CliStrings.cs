/*
 * Command-line switch literals, each beginning with a slash. ARG_ACCEPT_LICENSE includes =yes
 * inside the constant itself, so an exact string comparison matches only that form, not another
 * value or the bare switch.
 */
namespace Solvelia.SSLVPN.CustomBootstrapper.Common {
    public static class CliStrings {
        public const string ARG_SILENT                              = @"/silent";
        public const string ARG_S                                   = @"/s";
        public const string ARG_ENROLLMENT                          = @"/enrollment";
        public const string ARG_ACCEPT_LICENSE                      = @"/accept-license-agreement=yes";
        public const string ARG_SHOW_LICENSE                        = @"/show-license";
        public const string ARG_FORCE_ENROLLMENT                    = @"/force-enrollment";
        public const string ARG_IMPORT_AS_SYSTEM_CONNECTION         = @"/sys-import";
    }
}
