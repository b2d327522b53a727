namespace Solvelia.SSLVPN.Core.ComandLine;

/// <summary>
/// A command run silently for one command-line option.
/// </summary>
public interface ICliCommand
{
    /// <summary>
    /// Lets the command check the caller's rights before Execute is called.
    /// </summary>
    public bool CanExecute();

    public Task Execute(CliOptions cliOption);
}
