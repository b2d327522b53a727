namespace Solvelia.SSLVPN.Core.ComandLine;

public interface ICommandLineParser
{
    public ValueTask<CliOptions> ParseAsync(string[] args);
}
