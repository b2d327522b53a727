/*
 * Parses process arguments into a single CliOptions object by matching each argument against a
 * table of switch names. Each switch maps to a handler that writes Startup and Type into the
 * object. For switches that take a value, the handler also stores the next argument as UTF-8 bytes
 * in Value0. The handler returns how many following arguments it consumed, so the loop can skip
 * them. All handlers write to the same object, so a later switch overwrites what an earlier one
 * set. Any error, including an unknown switch or a missing value, is caught and becomes a
 * FailedCommandLineArgs result carrying the message.
 */
using System.Text;

using Solvelia.SSLVPN.Core.ComandLine;

namespace Solvelia.SSLVPN.Core.ComandLine;

internal class CommandLineParser : ICommandLineParser
{
    /// <summary>
    /// Keys are matched exactly with the default string comparer, so '/Help' or '-h' are unknown.
    /// Each handler receives the arguments after its switch and returns the count it consumed.
    /// </summary>
    private readonly Dictionary<string, Func<CliOptions, string[], int>> _argumentHandlers = new();

    public CommandLineParser()
    {
        // Long and short forms share one handler. Dictionary.Add throws on a duplicate key, so
        // every switch name must be unique.
        _argumentHandlers.Add("/help", (CliOptions options, string[] args) => { return Help(options); });
        _argumentHandlers.Add("/h", (CliOptions options, string[] args) => { return Help(options); });

        _argumentHandlers.Add("/migrate", (CliOptions options, string[] args) => { return Migration(options); });
        _argumentHandlers.Add("/m", (CliOptions options, string[] args) => { return Migration(options); });
        _argumentHandlers.Add("/sys-migrate", (CliOptions options, string[] args) => { return MigrationSystem(options); });
        _argumentHandlers.Add("/sm", (CliOptions options, string[] args) => { return MigrationSystem(options); });

        // Value-taking switches go through HandleSingleValue, which checks that a value follows
        // and passes only the first remaining argument to the specific handler.
        _argumentHandlers.Add("/enrollment", (CliOptions options, string[] args) => { return HandleSingleValue(options, args, EnrollmentToken); });
        _argumentHandlers.Add("/e", (CliOptions options, string[] args) => { return HandleSingleValue(options, args, EnrollmentToken); });

        _argumentHandlers.Add("/log", (CliOptions options, string[] args) => { return HandleSingleValue(options, args, ExportLog); });
        _argumentHandlers.Add("/l", (CliOptions options, string[] args) => { return HandleSingleValue(options, args, ExportLog); });

        _argumentHandlers.Add("/import", (CliOptions options, string[] args) => { return HandleSingleValue(options, args, ImportConnection); });
        _argumentHandlers.Add("/i", (CliOptions options, string[] args) => { return HandleSingleValue(options, args, ImportConnection); });
        _argumentHandlers.Add("/sys-import", (CliOptions options, string[] args) => { return HandleSingleValue(options, args, ImportSystemConnection); });
        _argumentHandlers.Add("/si", (CliOptions options, string[] args) => { return HandleSingleValue(options, args, ImportSystemConnection); });

        _argumentHandlers.Add("/autoupdate", (CliOptions options, string[] args) => { return HandleSingleValue(options, args, AutoUpdate); });
        _argumentHandlers.Add("/prevent-dns-leaks", (CliOptions options, string[] args) => { return HandleSingleValue(options, args, PreventDnsLeaks); });

        _argumentHandlers.Add("/block-password-reset", (CliOptions options, string[] args) => { return HandleSingleValue(options, args, BlockPasswordReset); });
        _argumentHandlers.Add("/split-dns", (CliOptions options, string[] args) => { return HandleSingleValue(options, args, SplitDNS); });
        _argumentHandlers.Add("/show-update-dialog", (CliOptions options, string[] args) => { return HandleSingleValue(options, args, ShowUpdateDialog); });
    }

    /// <summary>
    /// Flag-only handlers return 0 because they consume no following argument.
    /// </summary>
    private static int Help(CliOptions cliOptions)
    {
        cliOptions.Startup = StartupType.Silent;
        cliOptions.Type = CliOptionType.Help;
        return 0;
    }

    private static int Migration(CliOptions cliOptions)
    {
        cliOptions.Startup = StartupType.Migration;
        cliOptions.Type = CliOptionType.Migrate;
        return 0;
    }

    private static int MigrationSystem(CliOptions cliOptions)
    {
        cliOptions.Startup = StartupType.Migration;
        cliOptions.Type = CliOptionType.MigrateSystem;
        return 0;
    }

    /// <summary>
    /// Enrollment is the only value handler that picks a non-Silent startup and sets Type to None.
    /// </summary>
    private static int EnrollmentToken(CliOptions cliOptions, string value)
    {
        cliOptions.Startup = StartupType.Enrollment;
        cliOptions.Type = CliOptionType.None;
        cliOptions.Value0 = Encoding.UTF8.GetBytes(value);
        return 1;
    }

    private static int ExportLog(CliOptions cliOptions, string value)
    {
        cliOptions.Startup = StartupType.Silent;
        cliOptions.Type = CliOptionType.ExportLog;
        cliOptions.Value0 = Encoding.UTF8.GetBytes(value);
        return 1;
    }

    private static int ImportConnection(CliOptions cliOptions, string value0)
    {
        cliOptions.Startup = StartupType.Silent;
        cliOptions.Type = CliOptionType.Import;
        cliOptions.Value0 = Encoding.UTF8.GetBytes(value0);
        return 1;
    }

    private static int ImportSystemConnection(CliOptions cliOptions, string value0)
    {
        cliOptions.Startup = StartupType.Silent;
        cliOptions.Type = CliOptionType.ImportSys;
        cliOptions.Value0 = Encoding.UTF8.GetBytes(value0);
        return 1;
    }

    private static int AutoUpdate(CliOptions cliOptions, string value)
    {
        cliOptions.Startup = StartupType.Silent;
        cliOptions.Type = CliOptionType.AutoUpdate;
        cliOptions.Value0 = Encoding.UTF8.GetBytes(value);
        return 1;
    }

    private static int PreventDnsLeaks(CliOptions cliOptions, string value)
    {
        cliOptions.Startup = StartupType.Silent;
        cliOptions.Type = CliOptionType.PreventDnsLeaks;
        cliOptions.Value0 = Encoding.UTF8.GetBytes(value);
        return 1;
    }

    private static int BlockPasswordReset(CliOptions cliOptions, string value)
    {
        cliOptions.Startup = StartupType.Silent;
        cliOptions.Type = CliOptionType.BlockPasswordReset;
        cliOptions.Value0 = Encoding.UTF8.GetBytes(value);
        return 1;
    }

    private static int SplitDNS(CliOptions cliOptions, string value)
    {
        cliOptions.Startup = StartupType.Silent;
        cliOptions.Type = CliOptionType.SplitDNS;
        cliOptions.Value0 = Encoding.UTF8.GetBytes(value);
        return 1;
    }

    private static int ShowUpdateDialog(CliOptions cliOptions, string value)
    {
        cliOptions.Startup = StartupType.Silent;
        cliOptions.Type = CliOptionType.ShowUpdateDialog;
        cliOptions.Value0 = Encoding.UTF8.GetBytes(value);
        return 1;
    }

    /// <summary>
    /// args is already the slice after the switch, so an empty slice means the switch was last; the
    /// exception is caught in ParseAsync. The value is taken as it stands, so '/log /h' stores '/h'
    /// as the log path and skips it.
    /// </summary>
    private static int HandleSingleValue(CliOptions cliOptions, string[] args, Func<CliOptions, string, int> handler)
    {
        if (args.Length < 1)
        {
            throw new ArgumentException("Argument value is missing.");
        }

        return handler.Invoke(cliOptions, args[0]);
    }

    public async ValueTask<CliOptions> ParseAsync(string[] args)
    {
        // No arguments gives a CliOptions with default values and an empty ErrorMessage.
        if (args.Length == 0)
        {
            return new CliOptions();
        }

        CliOptions cliOption = new CliOptions();

        try
        {
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];

                if (_argumentHandlers.TryGetValue(arg, out Func<CliOptions, string[], int>? function))
                {
                    // Trace for '/i dir /h': at i=0 the handler gets ['dir','/h'], stores 'dir'
                    // and returns 1. i becomes 1 and the loop increment moves it to 2. '/h' then
                    // sets Startup to Silent and Type to Help, replacing Import.
                    int pos = function.Invoke(cliOption, args[(i + 1)..]);
                    i += pos;
                    continue;
                }
                // Parsing stops at the first unrecognised argument.
                throw new ArgumentException($"Unknown argument: '{arg}'");
            }
        }
        catch (Exception ex)
        {
            // Only Startup and ErrorMessage are replaced here; Type and Value0 keep whatever
            // earlier switches set, so '/h /x' fails with Type still Help.
            cliOption.Startup = StartupType.FailedCommandLineArgs;
            cliOption.ErrorMessage = ex.Message;
        }

        // The result is produced synchronously and wrapped in a completed task.
        return await Task.FromResult(cliOption);
    }
}
