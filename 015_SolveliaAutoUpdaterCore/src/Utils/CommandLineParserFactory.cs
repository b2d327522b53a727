/*
 * Creates a new internal command-line parser on each call and returns it through its public
 * interface.
 */
namespace Solvelia.AutoUpdater.Core.Utils;

public static class CommandLineParserFactory
{
    public static ICommandLineParser CreateCommandLineParser() => new CommandLineParser();
}
