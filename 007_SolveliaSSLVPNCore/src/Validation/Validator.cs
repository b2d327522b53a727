using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Solvelia.SSLVPN.Common;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Core.Validation;

/// <summary>
/// Validation over 004's ConfigValidation and WireguardConfigValidation, plus the certificate,
/// key and name checks of the import.
/// </summary>
public class Validator : IValidation
{
    private static readonly char[] InvalidWindowsNameChars = ['<', '>', ':', '"', '/', '\\', '|', '?', '*'];
    private static readonly string[] ReservedWindowsNames =
    [
        "CON", "PRN", "AUX", "NUL",
        "COM1", "COM2", "COM3", "COM4", "COM5", "COM6", "COM7", "COM8", "COM9",
        "LPT1", "LPT2", "LPT3", "LPT4", "LPT5", "LPT6", "LPT7", "LPT8", "LPT9"
    ];

    private readonly IClientLogger _logger;

    public Validator(IClientLogger logProvider)
    {
        _logger = logProvider;
    }

    /// <summary>
    /// An unknown type is not valid.
    /// </summary>
    public bool Validate(string type, string value)
    {
        try
        {
            return type switch
            {
                "x509" => IsCertificate(value),
                "rsa" => IsPrivateKey(value),
                "checkWindowsConvention" => IsWindowsConformName(value),
                _ => false,
            };
        }
        catch (Exception ex)
        {
            _logger.LogWarning($"Validation '{type}' failed: {ex.Message}");
            return false;
        }
    }

    public ValidatedConfig IsValidOVPNConfig(string configString) => ConfigValidation.IsValidOVPNConfig(configString);

    public ValidatedConfig IsValidWireguardConfig(string configString, bool isImport) => WireguardConfigValidation.GetConfigurationByConfigString(configString, isImport);

    /// <summary>
    /// PEM or DER certificate file.
    /// </summary>
    private static bool IsCertificate(string path)
    {
        string text = File.ReadAllText(path);

        using X509Certificate2 certificate = text.Contains("-----BEGIN CERTIFICATE")
            ? X509Certificate2.CreateFromPem(text)
            : new X509Certificate2(File.ReadAllBytes(path));

        return true;
    }

    /// <summary>
    /// PEM private key file holding an RSA or EC key.
    /// </summary>
    private static bool IsPrivateKey(string path)
    {
        string text = File.ReadAllText(path);

        try
        {
            using RSA rsa = RSA.Create();
            rsa.ImportFromPem(text);
            return true;
        }
        catch (ArgumentException)
        {
            using ECDsa ecdsa = ECDsa.Create();
            ecdsa.ImportFromPem(text);
            return true;
        }
    }

    public static bool IsWindowsConformName(string name)
    {
        if (string.IsNullOrWhiteSpace(name) || name.EndsWith('.') || name.EndsWith(' '))
        {
            return false;
        }

        if (name.IndexOfAny(InvalidWindowsNameChars) >= 0 || name.Any(char.IsControl))
        {
            return false;
        }

        string baseName = name.Split('.')[0].TrimEnd();
        return !ReservedWindowsNames.Contains(baseName, StringComparer.OrdinalIgnoreCase);
    }
}
