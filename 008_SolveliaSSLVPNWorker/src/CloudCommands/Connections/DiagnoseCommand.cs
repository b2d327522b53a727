/*
 * Answers a diagnose job for one connection. Connection information is gathered from the user
 * connections and from the store's service connections. The entry whose id matches the payload is
 * converted to a connection and run through the diagnosis handler. The result is mapped into a
 * DiagnoseDTO, sent with status 200, and then the cloud command is updated.
 */
using Newtonsoft.Json;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.Diagnose;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Worker.Stores;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.CloudCommands.Connections
{
    [SupportedOSPlatform("Windows")]
    internal class DiagnoseCommand : BaseCloudCommand, ICloudCommand
    {
        private readonly ConnectionStore _connectionStore;
        private readonly IDiagnosisHandler _diagnosisHandler;
        private readonly IServiceLogger _serviceLogger;

        public DiagnoseCommand(ConnectionStore connectionStore, CloudStore cloudStore, IDiagnosisHandler diagnosisHandler, IServiceLogger serviceLogger) : base(serviceLogger, cloudStore, connectionStore)
        {
            _connectionStore = connectionStore;
            _diagnosisHandler = diagnosisHandler;
            _serviceLogger = serviceLogger;

        }

        public async Task Execute(NotifyDTO notifyDTO, JobReceivedDTO jobReceivedDTO)
        {
            var diagnoseReceiveCommandDTO = JsonConvert.DeserializeObject<DiagnoseReceiveDTO>(jobReceivedDTO.Payload.Data.ToString() ?? string.Empty) ?? 
                                            throw new InvalidOperationException("DIAGNOSE_INVALID_ID");

            var serviceInformations = _connectionStore.ConnectionList.Select(connection => connection.ToInformationDTO());
            // User connection entries go first and service entries after, so when both share an id
            // FirstOrDefault picks the user entry.
            var infos = new List<Solvelia.SSLVPN.DTOs.ConnectionInformationDTO>(_connectionStore.UserConnectionInformations);
            infos.AddRange(serviceInformations);
            // Ids are compared ordinally; with no match, DIAGNOSE_OBJECT_NOT_FOUND is thrown
            // before any diagnosis starts.
            var connectionInformation = infos.Where(definedInformation => definedInformation.Id.Equals(diagnoseReceiveCommandDTO.ConnectionId, StringComparison.Ordinal)).FirstOrDefault() ??
                throw new InvalidOperationException("DIAGNOSE_OBJECT_NOT_FOUND");
            var connection = connectionInformation.ToConnection();

            await _serviceLogger.LogInfo($"Getting diagnosis for connection id = {connection.Id}, name = {connection.Name}");

            // The handler is initialized with the same connection before GetDiagnosis is called on
            // it.
            _diagnosisHandler.Initialize(connection);

            var result = await _diagnosisHandler.GetDiagnosis(connection);
            // Each field falls back when that part of the result is missing: empty strings for
            // names and addresses, false for reachability.
            var diagnoseResponse = new DiagnoseResponseDTO
            {
                Diagnose = new DiagnoseDTO
                {
                    ConnectionId = diagnoseReceiveCommandDTO.ConnectionId,
                    HostResolveSource = result.RemoteServer?.Name ?? string.Empty,
                    HostResolved = result.RemoteServer?.IP ?? string.Empty,
                    HostPort = int.TryParse(result.RemoteServer?.Port, out var parsedHostPort) ? parsedHostPort : 0,
                    IsReachable = result.ServerConnectivity?.Reachability?.IsReachable ?? false,
                    ClientPublicIP = result.PublicIP?.IP ?? string.Empty,
                },
            };

            var jobResponseDTO = new JobResponseDTO<DiagnoseResponseDTO>(jobReceivedDTO, diagnoseResponse)
            {
                Status = 200
            };

            // The reply goes out before the update, so an exception while sending leaves the
            // command not updated.
            await SendJobResponse(jobResponseDTO, notifyDTO, jobReceivedDTO);
            await UpdateCloudCommandAsync(jobReceivedDTO);
        }
    }
}
