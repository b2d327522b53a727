namespace Solvelia.SSLVPN.Core.ComandLine;

/// <summary>
/// The command a command-line option runs; None when the option runs no command.
/// </summary>
public enum CliOptionType
{
    None,
    Help,
    Migrate,
    MigrateSystem,
    Import,
    ImportSys,
    ExportLog,
    PreventDnsLeaks,
    AutoUpdate,
    BlockPasswordReset,
    SplitDNS,
    ShowUpdateDialog
}
