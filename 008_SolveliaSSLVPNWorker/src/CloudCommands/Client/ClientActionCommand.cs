/*
 * Runs a client action requested by a cloud job. The payload is deserialized into an action name,
 * which is passed to ClientActionsManager.Manage. Whatever response the manager returns is wrapped
 * with status 200 and sent back, then the cloud command is updated.
 */
using Newtonsoft.Json;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.Client;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Worker.Managers;
using Solvelia.SSLVPN.Worker.Stores;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.CloudCommands.Client
{
    [SupportedOSPlatform("Windows")]
    internal class ClientActionCommand : BaseCloudCommand, ICloudCommand
    {
        private readonly ClientActionsManager _clientActionsManager;
        private readonly IServiceLogger _serviceLogger;

        public ClientActionCommand(IServiceLogger serviceLogger, CloudStore cloudStore, ConnectionStore connectionStore, ClientActionsManager clientActionsManager)
            : base(serviceLogger, cloudStore, connectionStore)
        {
            _clientActionsManager = clientActionsManager;
            _serviceLogger = serviceLogger;
        }

        /// <summary>
        /// The reply is sent before the update, so an exception from SendJobResponse leaves the
        /// command not updated.
        /// </summary>
        private async Task SendSuccessResponse(ClientActionResponseDTO clientActionResponseDTO, NotifyDTO notifyDTO, JobReceivedDTO jobReceivedDTO)
        {
            var jobResponseDTO = new JobResponseDTO<ClientActionResponseDTO>(jobReceivedDTO, clientActionResponseDTO)
            {
                Status = 200
            };

            await SendJobResponse(jobResponseDTO, notifyDTO, jobReceivedDTO);
            await UpdateCloudCommandAsync(jobReceivedDTO);
        }

        public async Task Execute(NotifyDTO notifyDTO, JobReceivedDTO jobReceivedDTO)
        {
            // A null deserialization result throws before anything is logged or any action runs.
            var clientActionReceiveDTO = JsonConvert.DeserializeObject<ClientActionReceiveDTO>(jobReceivedDTO.Payload.Data.ToString() ?? string.Empty) ??            
                                         throw new InvalidOperationException("NO_ACTIVE_SESSION");
            await _serviceLogger.LogInfo($"Executing client action '{clientActionReceiveDTO.Action}'");

            // Exceptions from Manage propagate out of Execute, so no success reply is sent for a
            // failed action.
            var response = await _clientActionsManager.Manage(clientActionReceiveDTO.Action);

            await SendSuccessResponse(response, notifyDTO, jobReceivedDTO);
        }
    }
}
