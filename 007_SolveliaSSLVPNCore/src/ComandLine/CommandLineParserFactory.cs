/*
 * Exposes the internal parser through its interface, returning a new instance on each call.
 */
namespace Solvelia.SSLVPN.Core.ComandLine;

public sealed class CommandLineParserFactory
{
    public static ICommandLineParser Create() => new CommandLineParser();
}
