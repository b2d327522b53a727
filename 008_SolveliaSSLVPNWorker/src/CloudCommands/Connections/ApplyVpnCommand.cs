/*
 * Handles the cloud job that pushes the full set of cloud-controlled WireGuard connections for
 * this device. Execute deserializes the payload and chooses a path. An empty list removes every
 * cloud-controlled connection. A non-empty list reconciles the set: stored cloud-controlled
 * connections missing from the push are disconnected and deleted, then each pushed config is
 * applied with the device private key and connected when monitoring allows. Both paths get the
 * device key pair from DeviceKeyManager, reply with status 200 and the public key, and finish with
 * UpdateCloudCommandAsync.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.ApplyConnection;
using Solvelia.SSLVPN.Extensions;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Worker.BackgroundServices;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Managers;
using Solvelia.SSLVPN.Worker.Stores;
using System.Runtime.Versioning;
using System.Security;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.Worker.CloudCommands.Connections;

[SupportedOSPlatform("Windows")]
internal class ApplyVpnCommand : BaseCloudCommand, ICloudCommand
{
    private readonly IServiceLogger _serviceLogger;
    private readonly ServiceStore _serviceStore;
    private readonly ConnectionStore _connectionStore;
    private readonly ConnectorService _connectorService;
    private readonly ApplyVpnManager _applyVpnManager;
    private readonly DeviceKeyManager _deviceKeyManager;
    private readonly ConnectionHandler _connectionHandler;

    public ApplyVpnCommand(
        IServiceLogger serviceLogger,
        ServiceStore serviceStore,
        CloudStore cloudStore,
        ConnectionStore connectionStore,
        ConnectorService connectorService,
        ApplyVpnManager applyVpnManager,
        DeviceKeyManager deviceKeyManager,
        ConnectionHandler connectionHandler)
        : base(serviceLogger, cloudStore, connectionStore)
    {
        _serviceLogger = serviceLogger;
        _serviceStore = serviceStore;
        _connectionStore = connectionStore;
        _connectorService = connectorService;
        _applyVpnManager = applyVpnManager;
        _deviceKeyManager = deviceKeyManager;
        _connectionHandler = connectionHandler;
    }

    /// <summary>
    /// Looks the connection up by id and skips it if it is already progressing. Otherwise it takes
    /// a free connector slot, builds a connector for the connection and connects. Any exception,
    /// including a failed lookup, is logged with the config name and not rethrown, so one bad
    /// connection does not stop the apply loop.
    /// </summary>
    private async Task ConnectAsync(WireGuardDTO wireGuardDTO)
    {
        try
        {
            var connection = _connectionStore.FindConnectionById(wireGuardDTO.Id);
            if (!await _connectionStore.ConnectionProgressing(connection.Id))
            {
                var connectorId = _connectorService.FindFreeConnector();
                var connector = _connectorService.CreateConnector(connectorId, connection);

                await _connectorService.Connect(connection, connector);
            }
        }
        catch (Exception exception)
        {
            await _serviceLogger.LogError($"Failed connect '{wireGuardDTO.Name}', exception: '{exception.Message}'");
        }
    }

    /// <summary>
    /// All three conditions must hold. For example, IsMonitoring true and a connected client with
    /// ForcePinOnFirstStart true leaves the connection unconnected.
    /// </summary>
    private async Task ConnectIfMonitoring(WireGuardDTO wireGuardDTO)
    {
        if (wireGuardDTO.Options.IsMonitoring && _serviceStore.ClientIsConnected && !wireGuardDTO.Options.ForcePinOnFirstStart)
        {
            await ConnectAsync(wireGuardDTO);
        }
    }

    /// <summary>
    /// A null or empty id is logged and skipped. Exceptions from RemoveSysConnection are logged and
    /// swallowed, so callers looping over ids continue with the rest.
    /// </summary>
    private async Task RemoveConnectionAsync(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            await _serviceLogger.LogError($"Failed delete connection '{id}', id is (null)");
            return;
        }

        try
        {
            await _connectionHandler.RemoveSysConnection(id);
        }
        catch (Exception exception)
        {
            await _serviceLogger.LogError($"Failed delete connection '{id}', exception: '{exception.Message}'");
        }
    }

    /// <summary>
    /// Used by the empty-push path to delete every cloud-controlled connection.
    /// </summary>
    private async Task RemoveConnectionsAsync()
    {
        var connections = GetCloudControlledConnections();
        if (!connections.Any())
        {
            await _serviceLogger.LogInfo("No cloud controlled connection to delete");
            return;
        }

        // Every connection is disconnected in a first pass before any deletion in the second pass.
        // Disconnect gets false here and true in ShouldRemoveAscConnectionAsync.
        foreach (var connection in connections)
        {
            await _connectorService.Disconnect(connection.Id, false);
        }

        foreach (var connection in connections)
        {
            await _serviceLogger.LogInfo(
                $"Deleting connection id = {connection.Id}, name = {connection.Name}, config = {connection.ConnectionConfigWithoutKeysAsString()}");

            await RemoveConnectionAsync(connection.Id);
        }
    }

    /// <summary>
    /// Works in three passes over the same ids: log all, disconnect all, then remove all. This
    /// ensures no connection is deleted while another in the batch is still being disconnected.
    /// </summary>
    private async ValueTask ShouldRemoveAscConnectionAsync(List<string> ascIdsToRemove)
    {
        foreach (var id in ascIdsToRemove)
        {
            await _serviceLogger.LogInfo($"Following ASC connection '{id}' will be removed, " +
                                         "because it is not in the list of pushed connections");
        }

        foreach (var id in ascIdsToRemove)
        {
            await _connectorService.Disconnect(id, true);
        }

        foreach (var id in ascIdsToRemove)
        {
            await RemoveConnectionAsync(id);
        }
    }

    private async ValueTask InternalApplyVpnAsync(
        ApplyVpnReceivedDTO applyVpn,
        SecureString privateKey)
    {
        // Both sequences are deferred LINQ queries over the store and the payload.
        var asc = GetCloudControlledConnections().Select(connection => connection.Id);
        var applyVpnIds = applyVpn.WireGuard.Select(config => config.Id);

        var ascIdsToRemove = new List<string>();
        // AddRange enumerates Except once, which fixes the removal list before any connection is
        // removed. Example: stored cloud-controlled A, B, C and pushed A, D gives removal list B,
        // C, while A and D are then applied.
        ascIdsToRemove.AddRange(asc.Except(applyVpnIds));

        await ShouldRemoveAscConnectionAsync(ascIdsToRemove);

        // Stale connections are already gone at this point. Each pushed config is applied and then
        // possibly connected before the next one starts.
        foreach (var wireGuard in applyVpn.WireGuard)
        {
            await _serviceLogger.LogInfo($"Applying '{wireGuard.Id}'");
            await _applyVpnManager.ManageAsync(wireGuard, privateKey);
            await ConnectIfMonitoring(wireGuard);
        }
    }

    private async Task ApplyVpnAsync(
        NotifyDTO notifyDTO,
        JobReceivedDTO jobReceivedDTO,
        ApplyVpnReceivedDTO applyVpn)
    {
        // Both keys start as empty SecureStrings and are passed by ref, so ManageAsync can fill or
        // replace them.
        var privateKey = new SecureString();
        var publicKey = new SecureString();

        await _deviceKeyManager.ManageAsync(ref privateKey, ref publicKey);
        // Only the private key is used to apply configs. The public key is sent back to the cloud.
        await InternalApplyVpnAsync(applyVpn, privateKey);

        var applyResponseDTO = new ApplyVpnResponseDTO
        {
            PublicKey = SecureStringConverter.ConvertToUnsecureString(publicKey)
        };

        var response = new JobResponseDTO<ApplyVpnResponseDTO>(jobReceivedDTO, applyResponseDTO)
        {
            Status = 200
        };

        // The job response is sent before UpdateUSPInformationsAsync, so a failure there does not
        // prevent the reply.
        await SendJobResponse(response, notifyDTO, jobReceivedDTO);
        await UpdateUSPInformationsAsync(applyResponseDTO.PublicKey!);
    }

    private async Task RemoveVpnAsync(NotifyDTO notifyDTO, JobReceivedDTO jobReceivedDTO)
    {
        // Connections are removed before the keys are fetched, and the cloud still receives the
        // public key even though no connections remain.
        await RemoveConnectionsAsync();

        var privateKey = new SecureString();
        var publicKey = new SecureString();

        await _deviceKeyManager.ManageAsync(ref privateKey, ref publicKey);

        var applyResponseDTO = new ApplyVpnResponseDTO
        {
            PublicKey = SecureStringConverter.ConvertToUnsecureString(publicKey)
        };

        var response = new JobResponseDTO<ApplyVpnResponseDTO>(jobReceivedDTO, applyResponseDTO)
        {
            Status = 200
        };

        await SendJobResponse(response, notifyDTO, jobReceivedDTO);
    }

    public async Task Execute(NotifyDTO notifyDTO, JobReceivedDTO jobReceivedDTO)
    {
        var data = jobReceivedDTO.Payload.Data.ToString();
        // A null payload becomes an empty string, which deserializes to null and raises the
        // exception.
        var applyVpn = JsonConvert.DeserializeObject<ApplyVpnReceivedDTO>(data ?? string.Empty)
                       ?? throw new InvalidOperationException("CONNECTION_STOP_INVALID_ID");

        // An empty WireGuard list is the signal to remove all cloud-controlled connections.
        if (applyVpn.WireGuard.Count == 0)
        {
            await _serviceLogger.LogInfo("Removing ASC connections...");
            await RemoveVpnAsync(notifyDTO, jobReceivedDTO);
        }
        else
        {
            await _serviceLogger.LogInfo("Applying vpn...");
            await ApplyVpnAsync(notifyDTO, jobReceivedDTO, applyVpn);
        }

        // Reached only if the chosen path did not throw.
        await UpdateCloudCommandAsync(jobReceivedDTO);
    }
}
