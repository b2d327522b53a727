/*
 * Removes the client's cloud enrollment on this machine in a fixed order. ManageAsync resets the
 * enrollment context in CloudStore and disconnects, then deletes, every cloud-controlled system
 * connection. It next deletes the stored cloud token, device keys and USP information, and then
 * the profile. Finally it tells the client over the pipe that it is unenrolled, with a
 * DISCONNECTED status. The middle steps catch and log their own failures so that later steps still
 * run; the reset and the pipe send are not wrapped, so their exceptions reach the caller.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Worker.BackgroundServices;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Stores;

namespace Solvelia.SSLVPN.Worker.Managers;

[System.Runtime.Versioning.SupportedOSPlatform("Windows")]
internal class UnenrollmentManager : ManagerBase
{
    private readonly IServiceLogger _serviceLogger;
    private readonly IServiceRegistryProvider _serviceRegistryProvider;
    private readonly CloudStore _cloudStore;
    private readonly ConnectionStore _connectionStore;
    private readonly AsyncPipeHandler _asyncPipeHandler;
    private readonly ConnectorService _connectorService;
    private readonly ConnectionHandler _connectionHandler;

    public UnenrollmentManager(
        IServiceLogger serviceLogger,
        IServiceRegistryProvider serviceRegistryProvider,
        ServiceStore serviceStore,
        CloudStore cloudStore,
        ConnectionStore connectionStore,
        AsyncPipeHandler asyncPipeHandler,
        ConnectorService connectorService,
        ConnectionHandler connectionHandler) : base(serviceStore)
    {
        _serviceLogger = serviceLogger;
        _cloudStore = cloudStore;
        _connectionStore = connectionStore;
        _serviceRegistryProvider = serviceRegistryProvider;
        _asyncPipeHandler = asyncPipeHandler;
        _connectorService = connectorService;
        _connectionHandler = connectionHandler;
    }

    /// <summary>
    /// Any exception from GetSystemConnections yields an empty sequence, and unenrollment then goes
    /// on without touching connections.
    /// </summary>
    private IEnumerable<Connection> GetCloudControlledConnections()
    {
        try
        {
            return _connectionStore.GetSystemConnections().Where(connection => connection.IsCloudControlled);
        }
        catch
        {
            return [];
        }
    }

    private async Task RemoveConnectionAsync(Connection? connection)
    {
        if (connection == null)
        {
            return;
        }

        try
        {
            await _connectionHandler.RemoveSysConnection(connection.Id);
        }
        catch (Exception ex)
        {
            await _serviceLogger.LogError($"Failed delete connection '{connection.Name}', exception: '{ex.Message}'");
        }
    }

    /// <summary>
    /// Every connection is disconnected before any is removed. The Where filter is lazy, so Any and
    /// each loop re-run it over what GetSystemConnections returned.
    /// </summary>
    private async Task StopCloudControlledConnectionsAsync()
    {
        var connections = GetCloudControlledConnections();

        if (!connections.Any())
        {
            return;
        }

        foreach (Connection connection in connections)
        {
            await _connectorService.Disconnect(connection.Id, expected: false);
        }

        foreach (Connection connection in connections)
        {
            await RemoveConnectionAsync(connection);
        }
    }

    /// <summary>
    /// The three deletes run in order. A failure skips the remaining deletes in this call and is
    /// only logged.
    /// </summary>
    private async ValueTask DeleteRegistryKeysAsync()
    {
        try
        {
            await _serviceRegistryProvider.DeleteCloudTokenValuesAsync();
            await _serviceRegistryProvider.DeleteDeviceKeysAsync();
            await _serviceRegistryProvider.DeleteUSPInformationsAsync();
        }
        catch (Exception ex)
        {
            await _serviceLogger.LogError($"Failed delete device keys, exception: '{ex.Message}'");
        }
    }

    private async ValueTask DeleteProfileAsync()
    {
        try
        {
            _serviceRegistryProvider.DeleteProfile();
        }
        catch (Exception ex)
        {
            await _serviceLogger.LogError($"Failed delete device keys, exception: '{ex.Message}'");
        }
    }

    public async Task ManageAsync()
    {
        await _serviceLogger.LogInfo("Starting unenrollment");

        await _cloudStore.ResetEnrollmentContextAsync();
        await StopCloudControlledConnectionsAsync();
        await DeleteRegistryKeysAsync();
        await DeleteProfileAsync();

        // Start is set to DateTime.MinValue. The USP information and last command sent with it are
        // newly constructed instances.
        var cloudConnection = new Models.Cloud.CloudConnectionInformations()
        {
            Status = Enumerations.Cloud.CloudStatus.DISCONNECTED,
            Start = DateTime.MinValue
        };

        var args = new CloudConnectionArgs(new Models.Cloud.USPInformations(), cloudConnection, new Models.Cloud.LastCloudCommand());

        await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_CLOUD_UNENROLLMENT, PayloadTypes.CLOUD_STATUS_ARGS, args);

        await _serviceLogger.LogInfo("Successfully unenrolled client");
    }
}
