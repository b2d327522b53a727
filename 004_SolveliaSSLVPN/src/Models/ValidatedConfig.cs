namespace Solvelia.SSLVPN.Models;

/// <summary>
/// The result of a config validation: the parsed config, or the error that stopped it.
/// </summary>
public class ValidatedConfig
{
    public bool Valid { get; set; }

    public BaseConfig? Config { get; set; }

    public ConfigError? Error { get; set; }

    /// <summary>
    /// True when a required certificate option holds PEM content rather than a path.
    /// </summary>
    public bool InlineCerts { get; set; }

    /// <summary>
    /// Username given inline in an &lt;auth-user-pass&gt; block.
    /// </summary>
    public string AuthUserPassUsername { get; set; } = string.Empty;

    /// <summary>
    /// Password given inline in an &lt;auth-user-pass&gt; block.
    /// </summary>
    public string AuthUserPassPassword { get; set; } = string.Empty;
}
