namespace Solvelia.SSLVPN.Core.Utilities;

/// <summary>
/// Exit codes of a silent start.
/// </summary>
public enum ExitCodes
{
    Success = 0,
    Failed = 1,

    /// <summary>
    /// An option value that the command does not accept.
    /// </summary>
    Argument = 2
}
