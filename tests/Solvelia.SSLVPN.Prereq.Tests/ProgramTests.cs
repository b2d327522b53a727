using System.Diagnostics;

namespace Solvelia.SSLVPN.Prereq.Tests;

/// <summary>
/// Runs the prerequisite installer as a process; the argument checks end it before any download.
/// </summary>
public class ProgramTests
{
    private static int Run(params string[] args)
    {
        var startInfo = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
        startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Solvelia.SSLVPN.Prereq.dll"));
        foreach (var arg in args)
            startInfo.ArgumentList.Add(arg);
        // The installer targets .NET 8; this machine has a newer runtime only.
        startInfo.Environment["DOTNET_ROLL_FORWARD"] = "Major";

        using var process = Process.Start(startInfo)!;
        process.WaitForExit(60_000);
        return process.ExitCode;
    }

    [Theory]
    [InlineData(102)]
    [InlineData(102, "x64")]
    [InlineData(101, "/x64", "/ARM64")]
    [InlineData(102, "/X64")]
    public void ArgumentsOutsideTheKnownSwitchesEndWithTheirErrorCode(int expected, params string[] args)
    {
        Assert.Equal(expected, Run(args));
    }
}
