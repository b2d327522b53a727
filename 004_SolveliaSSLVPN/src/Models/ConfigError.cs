using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.Models;

/// <summary>
/// A config-error and config preprocessor error notification. Returns whatever error
/// occoured during initalization
/// </summary>
public class ConfigError
{
    /// <summary>
    /// Error message retrieved from the openvpn client
    /// </summary>
    public ConfigErrorMessage? Message { get; set; }

    /// <summary>
    /// Additional information, if an option fails
    /// </summary>
    public string Option { get; set; } = string.Empty;

    /// <summary>
    /// The line number
    /// </summary>
    public int Line { get; set; } = 0;

    /// <summary>
    /// Internal log message
    /// </summary>
    public string LogMessage { get; set; } = string.Empty;

    /// <summary>
    /// An exception given from the VPN-client
    /// </summary>
    public Exception? Exception { get; set; }
}
