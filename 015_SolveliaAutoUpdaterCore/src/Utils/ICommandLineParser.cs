/*
 * Turns the raw argument array into a CliOptions object asynchronously.
 */
using Solvelia.AutoUpdater.Core.Models;

namespace Solvelia.AutoUpdater.Core.Utils
{
    public interface ICommandLineParser
    {
        Task<CliOptions> ParseAsync(string[] args);
    }
}
