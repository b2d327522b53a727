using System.Text;
using Solvelia.SSLVPN.Core.ComandLine;

namespace Solvelia.SSLVPN.Core.Tests;

public class CommandLineParserTests
{
    [Theory]
    [InlineData("/help", null, StartupType.Silent, CliOptionType.Help)]
    [InlineData("/migrate", null, StartupType.Migration, CliOptionType.Migrate)]
    [InlineData("/sys-migrate", null, StartupType.Migration, CliOptionType.MigrateSystem)]
    [InlineData("/import", @"C:\configs", StartupType.Silent, CliOptionType.Import)]
    [InlineData("/sys-import", @"C:\configs", StartupType.Silent, CliOptionType.ImportSys)]
    [InlineData("/log", @"C:\logs", StartupType.Silent, CliOptionType.ExportLog)]
    [InlineData("/enrollment", "dG9rZW4=", StartupType.Enrollment, CliOptionType.None)]
    [InlineData("/autoupdate", "True", StartupType.Silent, CliOptionType.AutoUpdate)]
    [InlineData("/prevent-dns-leaks", "False", StartupType.Silent, CliOptionType.PreventDnsLeaks)]
    [InlineData("/split-dns", "True", StartupType.Silent, CliOptionType.SplitDNS)]
    [InlineData("/show-update-dialog", "False", StartupType.Silent, CliOptionType.ShowUpdateDialog)]
    [InlineData("/block-password-reset", "True", StartupType.Silent, CliOptionType.BlockPasswordReset)]
    public async Task EachOptionGivesItsStartupTypeCommandAndValue(string option, string? value, StartupType startup, CliOptionType type)
    {
        string[] args = value is null ? [option] : [option, value];

        var options = await CommandLineParserFactory.Create().ParseAsync(args);

        Assert.Equal(startup, options.Startup);
        Assert.Equal(type, options.Type);
        Assert.Equal(value ?? string.Empty, Encoding.UTF8.GetString(options.Value0));
    }

    [Fact]
    public async Task NoArgumentsKeepsTheDefaultStart()
    {
        var options = await CommandLineParserFactory.Create().ParseAsync([]);

        Assert.Equal(StartupType.Default, options.Startup);
    }

    [Theory]
    [InlineData("/unknown")]
    [InlineData("/import")]
    [InlineData("/log", @"C:\logs", "stray")]
    public async Task BadArgumentsFailTheStart(params string[] args)
    {
        var options = await CommandLineParserFactory.Create().ParseAsync(args);

        Assert.Equal(StartupType.FailedCommandLineArgs, options.Startup);
        Assert.NotEmpty(options.ErrorMessage);
    }
}
