/*
 * Error codes produced by configuration validation, each shown to users through the text in its
 * Description attribute. None is what successful validators return, and Other covers failures that
 * have no more specific code, such as unparseable input or a forbidden option.
 */
using System.ComponentModel;

namespace Solvelia.SSLVPN.Enumerations
{
    public enum ConfigErrorMessage
    {
        [Description("--mtu and --fragment in mutual exclusive")]
        MTUMutualExclusive,

        [Description("The option is not supported")]
        OptionNotRecognized,

        [Description("Value must be an Integer")]
        NotAnInteger,

        [Description("Option is missing or empty")]
        MissingRequiredOption,

        [Description("Value is out of range")]
        ArgumentsOutOfRange,

        [Description("Value is not out of range between 1000 to 9999")]
        ArgumentsOutOfRangeOVPNCert,

        [Description("Value is not out of range between 0 to 65535")]
        ArgumentsOutOfRangeOVPNRemote,

        [Description("Missing Closing Tag")]
        MissingClosingTag,

        [Description("IP address not valid")]
        InvalidIP,

        [Description("Port not valid")]
        InvalidPort,

        [Description("Certificate or Key not valid")]
        InvalidCert,

        [Description("Wrong Format")]
        WrongFormat,

        [Description("")]
        Other,

        None,
    }
}
