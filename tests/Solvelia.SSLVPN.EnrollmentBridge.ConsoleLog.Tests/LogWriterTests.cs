using System.Reflection;
using Solvelia.SSLVPN.EnrollmentBridge.ConsoleLog.Local;
using Solvelia.SSLVPN.EnrollmentBridge.ConsoleLog.Models;

namespace Solvelia.SSLVPN.EnrollmentBridge.ConsoleLog.Tests;

/// <summary>
/// Lines in the bridge's " [time] [ LEVEL ]: text" form, as the viewer receives them from the pipe.
/// </summary>
public class LogWriterTests
{
    private static ConsoleColor ColorOf(string logLevel)
    {
        var method = typeof(LogWriter).GetMethod("GetLogLevelColor", BindingFlags.NonPublic | BindingFlags.Static)!;
        return (ConsoleColor)method.Invoke(null, new object[] { logLevel })!;
    }

    [Theory]
    [InlineData("SUCCESS", ConsoleColor.Green)]
    [InlineData("INFO", ConsoleColor.White)]
    [InlineData("WARNING", ConsoleColor.DarkYellow)]
    [InlineData("ERROR", ConsoleColor.Red)]
    public void ALineKeepsItsTextAndIsColouredByItsLevel(string level, ConsoleColor expected)
    {
        var line = $" [12:00:01] [ {level} ]: Pipe connected";
        var message = new LogMessage(line);

        Assert.Equal(" [12:00:01]", message.Timestamp);
        Assert.Equal(": Pipe connected", message.Message);
        Assert.Equal(expected, ColorOf(message.LogLevel));
    }

    [Fact]
    public void AWrittenLineIsPrintedWhole()
    {
        var output = new StringWriter();
        var previous = Console.Out;
        Console.SetOut(output);
        try
        {
            LogWriter.WriteFormattedLog(" [12:00:01] [ ERROR ]: Enrollment failed");
        }
        finally
        {
            Console.SetOut(previous);
        }

        Assert.Equal(" [12:00:01] [ ERROR ]: Enrollment failed" + Environment.NewLine, output.ToString());
    }
}
