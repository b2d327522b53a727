using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Core.Validation;

/// <summary>
/// Checks certificates, keys, connection names and configs before they are imported.
/// </summary>
public interface IValidation
{
    /// <summary>
    /// type "x509": value is the path of a certificate file; "rsa": the path of a private key
    /// file; "checkWindowsConvention": value is a connection name that must be usable as a
    /// Windows folder name.
    /// </summary>
    public bool Validate(string type, string value);

    public ValidatedConfig IsValidOVPNConfig(string configString);

    public ValidatedConfig IsValidWireguardConfig(string configString, bool isImport);
}
