using Solvelia.AutoUpdater.Core.Utils;

namespace Solvelia.AutoUpdater.Core.Tests;

public class CommandLineParserTests
{
    [Theory]
    [InlineData("/u", "/s", "/pout")]
    [InlineData("/upgrade", "/silent", "/progress-output")]
    public async Task EachSwitchSetsItsOption(string upgrade, string silent, string progressOutput)
    {
        var parser = CommandLineParserFactory.CreateCommandLineParser();

        var options = await parser.ParseAsync([upgrade, silent, progressOutput]);

        Assert.NotNull(options);
        Assert.True(options.Upgrade);
        Assert.True(options.SilentMode);
        Assert.True(options.ProgressOutput);
        Assert.False((await parser.ParseAsync([silent]))!.Upgrade);
    }

    [Fact]
    public async Task AnUnknownArgumentGivesNoOptions()
    {
        var parser = CommandLineParserFactory.CreateCommandLineParser();

        Assert.Null(await parser.ParseAsync(["/s", "/x"]));
    }
}
