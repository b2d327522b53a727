/*
 * Builds cloud commands from a lookup table keyed by job type, module and command, invoking the
 * registered factory on each request.
 */
using System;
using System.Collections.Generic;
using Solvelia.SSLVPN.Cloud.Enumerations;

namespace Solvelia.SSLVPN.Worker.CloudCommands;

internal class CloudCommandMapper : ICloudCommandMapper, IDisposable
{
    private readonly Dictionary<
        (JobType Job, JobModuleType Module, JobCommandType Command),
        Func<ICloudCommand>
    >
        _commandMappings;

    public CloudCommandMapper(Dictionary<
            (JobType Job, JobModuleType Module, JobCommandType Command),
            Func<ICloudCommand>
        > commandMappings
    )
    {
        _commandMappings = commandMappings;
    }

    /// <summary>
    /// A combination with no entry throws InvalidOperationException instead of returning null.
    /// </summary>
    public ICloudCommand CreateCommand(JobType jobType, JobModuleType jobModul, JobCommandType jobCommand)
    {
        var key = (jobType, jobModul, jobCommand);

        if (_commandMappings.TryGetValue(key, out var value))
        {
            return value();
        }

        throw new InvalidOperationException("No command found for the given conditions.");
    }

    /// <summary>
    /// The constructor keeps the caller's dictionary instance, so clearing it here also empties it
    /// for anyone else holding it.
    /// </summary>
    public void Dispose()
    {
        _commandMappings.Clear();
    }
}
