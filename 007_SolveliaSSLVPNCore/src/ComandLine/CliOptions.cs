/*
 * Holds the parse result: startup mode, command type, an error message on failure, and UTF-8
 * argument bytes.
 */
namespace Solvelia.SSLVPN.Core.ComandLine;

public class CliOptions
{
    public string ErrorMessage { get; set; } = string.Empty;
    public StartupType Startup { get; set; }
    public CliOptionType Type { get; set; }
    public byte[] Value0 { get; set; } = Array.Empty<byte>();
    public byte[] Value1 { get; set; } = Array.Empty<byte>();
}
