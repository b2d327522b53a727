/*
 * Handles an unenroll job by delegating to UnenrollmentManager; both job arguments are ignored,
 * and no job reply or command update is sent here.
 */
using Solvelia.SSLVPN.Cloud.DTOs.Jobs;
using Solvelia.SSLVPN.Worker.Managers;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.CloudCommands.Client
{
    [SupportedOSPlatform("Windows")]
    internal class ClientUnenrollCommand : ICloudCommand
    {
        private readonly UnenrollmentManager _unenrollmentManager;

        public ClientUnenrollCommand(UnenrollmentManager unenrollmentManager)
        {
            _unenrollmentManager = unenrollmentManager;
        }

        public async Task Execute(NotifyDTO notifyDTO, JobReceivedDTO jobReceivedDTO)
        {
            await _unenrollmentManager.ManageAsync();
        }
    }
}
