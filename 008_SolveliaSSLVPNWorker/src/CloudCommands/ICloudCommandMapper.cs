using Solvelia.SSLVPN.Cloud.Enumerations;

namespace Solvelia.SSLVPN.Worker.CloudCommands;

/// <summary>
/// Builds the command registered for a job's type, module and command.
/// </summary>
internal interface ICloudCommandMapper
{
    ICloudCommand CreateCommand(JobType jobType, JobModuleType jobModul, JobCommandType jobCommand);
}
