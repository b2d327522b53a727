using Solvelia.SSLVPN.Cloud.DTOs.Jobs;

namespace Solvelia.SSLVPN.Worker.CloudCommands;

/// <summary>
/// A cloud job: runs the job received for a notify and reports its result or error to the cloud.
/// </summary>
internal interface ICloudCommand
{
    Task Execute(NotifyDTO notifyDTO, JobReceivedDTO jobReceivedDTO);
}
