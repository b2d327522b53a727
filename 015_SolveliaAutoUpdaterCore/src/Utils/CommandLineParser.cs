/*
 * Turns command-line arguments into CliOptions by looking each one up in a table of long and short
 * switches that set flags. Lookup is exact and case-sensitive, because the dictionary uses the
 * default comparer. Any unknown argument makes the whole result null, while no arguments give
 * default options. For example ["/s", "/pout"] sets SilentMode and ProgressOutput, and ["/S"]
 * returns null.
 */
using Solvelia.AutoUpdater.Core.Models;

namespace Solvelia.AutoUpdater.Core.Utils;

internal class CommandLineParser : ICommandLineParser
{
    private readonly Dictionary<string, Action<CliOptions>> _optionActions = new();

    public CommandLineParser()
    {
        _optionActions["/upgrade"] = options => options.Upgrade = true;
        _optionActions["/u"] = options => options.Upgrade = true;
        _optionActions["/silent"] = options => options.SilentMode = true;
        _optionActions["/s"] = options => options.SilentMode = true;
        _optionActions["/progress-output"] = options => options.ProgressOutput = true;
        _optionActions["/pout"] = options => options.ProgressOutput = true;
    }

    /// <summary>
    /// The work is synchronous, and an already completed task is returned; repeated switches just
    /// set the same flag again.
    /// </summary>
    public Task<CliOptions?> ParseAsync(string[] args)
    {
        try
        {
            CliOptions? options = new();
            
            for (int i = 0; i < args.Length; i++)
            {
                string? arg = args[i];
                
                if (!_optionActions.TryGetValue(arg, out var optionAction) || optionAction == null)
                    return Task.FromResult<CliOptions?>(null);

                optionAction(options);
            }
            return Task.FromResult(options);

        }
        catch (Exception)
        {
            
            return Task.FromResult<CliOptions?>(null);
        }
    }
}
