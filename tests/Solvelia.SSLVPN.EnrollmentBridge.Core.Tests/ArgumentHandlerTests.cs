using System.Text.RegularExpressions;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Handler;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Tests;

/// <summary>
/// The three ways the bridge is started: a spvpnclient:// link, the GUI's
/// "/enroll TOKEN /client [/force]" and a silent command line.
/// </summary>
public class ArgumentHandlerTests
{
    private const string Token = "eyJhbGciOiJSUzI1NiJ9.eyJzdWIiOiJ0In0.c2ln";

    [Fact]
    public void ALinkBecomesTheEnrollCommandWithItsToken()
    {
        var link = "spvpnclient://" + Token + "/";

        Assert.True(ArgumentHandler.IsLinkStartup(link));
        Assert.Equal(new[] { "ApplyEnrollTokenCommand", Token }, ArgumentHandler.HandleUrlArgs(new[] { link }));
    }

    [Fact]
    public void TheClientsForcedStartKeepsTheTokenSecondAndSetsForce()
    {
        var args = new[] { "/enroll", Token, "/client", "/force" };

        Assert.True(ArgumentHandler.IsProcessStart(args));
        var commands = ArgumentHandler.HandleCmdArgs(args)!;

        Assert.Equal("ApplyEnrollTokenCommand", commands[0]);
        Assert.Equal(Token, commands[1]);
        Assert.True(ArgumentHandler.EnrollmenForce);
    }

    [Fact]
    public void ASilentStartDropsItsSwitch()
    {
        var args = new[] { "/enroll", Token, "/silent" };

        Assert.True(ArgumentHandler.IsSilentStartup(args));
        Assert.Equal(new[] { "ApplyEnrollTokenCommand", Token }, ArgumentHandler.HandleSilentCmdArgs(args));
    }

    [Fact]
    public void ATokenWithForeignCharactersIsRejectedWithAWarningLine()
    {
        var lines = new List<string>();
        Action<string> collect = line => { lock (lines) lines.Add(line); };
        ConsoleLogger.LogEvent += collect;
        try
        {
            Assert.Null(ArgumentHandler.HandleCmdArgs(new[] { "/enroll", "token;rm" }));
        }
        finally
        {
            ConsoleLogger.LogEvent -= collect;
        }

        lock (lines)
        {
            Assert.Contains(lines, line => Regex.IsMatch(line,
                @"^ \[\d\d:\d\d:\d\d\] \[ WARNING \]: Url does not contain valid base64 chars"));
        }
    }

    [Fact]
    public void ALinkSplitIntoSeveralArgumentsIsRejected()
    {
        Assert.Null(ArgumentHandler.HandleUrlArgs(new[] { "spvpnclient://" + Token, "/" }));
    }
}
