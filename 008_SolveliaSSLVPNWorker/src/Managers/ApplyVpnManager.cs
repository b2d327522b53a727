/*
 * Applies a cloud WireGuard connection job to the system connections, using a stored SHA-256
 * checksum of the job to choose between adding, updating or doing nothing. ManageAsync first
 * checks whether any checksum is stored for the connection id. If there is none, it maps the job
 * and adds the connection. Otherwise it recomputes the checksum, and only on a mismatch does it
 * map the job, carry over or delete the PIN, and update the connection. The checksum is protected
 * before it is written and unprotected after it is read.
 */
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.ApplyConnection;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Extensions;
using Solvelia.SSLVPN.Generators;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Mappers;
using Solvelia.SSLVPN.Worker.Stores;
using System.Runtime.Versioning;
using System.Security;

namespace Solvelia.SSLVPN.Worker.Managers;

[SupportedOSPlatform("Windows")]
internal class ApplyVpnManager : ManagerBase
{
    private readonly IServiceRegistryProvider _serviceRegistryProvider;
    private readonly ConnectionHandler _connectionHandler;
    private readonly ConnectionStore _connectionStore;

    public ApplyVpnManager(IServiceRegistryProvider serviceRegistryProvider, ServiceStore serviceStore, ConnectionHandler connectionHandler, ConnectionStore connectionStore) : base(serviceStore)
    {
        _serviceRegistryProvider = serviceRegistryProvider;
        _connectionHandler = connectionHandler;
        _connectionStore = connectionStore;
    }
    private static bool CompareSequence(string currentChecksum, string savedChecksum)
    {
        return string.Equals(currentChecksum, savedChecksum, StringComparison.Ordinal);
    }

    /// <summary>
    /// Any exception while reading counts as "no checksum", so an unreadable stored value sends the
    /// job down the add path rather than the update path.
    /// </summary>
    private bool LookForChecksum(string connectionId)
    {
        try
        {
            string savedChecksum = _serviceRegistryProvider.ReadConnectionChecksum(connectionId);

            return !string.IsNullOrEmpty(savedChecksum);
        }
        catch (Exception)
        {
            return false;
        }
    }
    /// <summary>
    /// The checksum is saved once the connection is added or updated, so a failure there leaves
    /// the old checksum and the same job later is applied again.
    /// </summary>
    private void GenerateChecksum(WireGuardDTO wireGuardDTO)
    {
        string currentChecksum = HashGenerator.GenerateObjectSHA256Sum(wireGuardDTO);
        _serviceRegistryProvider.WriteConnectionChecksum(wireGuardDTO.Id, currentChecksum.Protect());
    }
    /// <summary>
    /// This runs synchronously despite its name. A read or unprotect failure returns false, so
    /// ManageAsync treats the job as changed and updates it again.
    /// </summary>
    private bool CompareChecksumsAsync(WireGuardDTO wireGuardDTO)
    {
        try
        {
            string currentChecksum = HashGenerator.GenerateObjectSHA256Sum(wireGuardDTO);

            string savedChecksum = _serviceRegistryProvider.ReadConnectionChecksum(wireGuardDTO.Id);

            return CompareSequence(currentChecksum, savedChecksum.Unprotect());
        }
        catch (Exception)
        {
            return false;
        }
    }
    private void HandlePinForce(WireGuardDTO wireGuardDTO, DTOs.ConnectionSafeDTO connectionSafeDTO)
    {
        try
        {
            // The string PreLogon is compared with true.ToString(), which is "True". A pre-logon
            // connection has its stored PIN deleted and gets no PIN copied into the DTO.
            if (connectionSafeDTO.PreLogon.Equals(true.ToString()))
            {
                _serviceRegistryProvider.DeletePin(connectionSafeDTO.Id);
                return;
            }

            Models.Connection connection = _connectionStore.FindConnectionById(wireGuardDTO.Id);

            // The PIN is deleted only when the job's ForcePinOnFirstStart is false, differs from
            // the stored connection's ForcePin, and a non-empty PIN exists. In that case the DTO
            // is returned without a PIN.
            if (connection.ForcePin != wireGuardDTO.Options.ForcePinOnFirstStart && wireGuardDTO.Options.ForcePinOnFirstStart == false)
            {
                if (connection.Pin?.Length > 0)
                {
                    _serviceRegistryProvider.DeletePin(wireGuardDTO.Id);
                    return;
                }
            }

            // Copies the stored PIN into the DTO so the update keeps it. Any exception here is
            // swallowed, and the update still runs with the DTO as the mapper built it.
            connectionSafeDTO.Pin = connection.Pin?.Copy();
        }
        catch (Exception)
        {
        }
    }
    public async ValueTask ManageAsync(WireGuardDTO wireGuardDTO, SecureString privateKey)
    {
        if (!LookForChecksum(wireGuardDTO.Id))
        {
            ConnectionSafeDTO connectionSafeDTO = await ApplyVpnMapper.MapAsync(wireGuardDTO, privateKey);

            await _connectionHandler.AddSysConnection(connectionSafeDTO);

            GenerateChecksum(wireGuardDTO);
            return;
        }

        if (!CompareChecksumsAsync(wireGuardDTO))
        {
            ConnectionSafeDTO connectionSafeDTO = await ApplyVpnMapper.MapAsync(wireGuardDTO, privateKey);

            // PIN handling runs only on the update path, because a newly added connection has no
            // stored PIN to carry over.
            HandlePinForce(wireGuardDTO, connectionSafeDTO);

            await _connectionHandler.UpdateSysConnection(connectionSafeDTO);

            GenerateChecksum(wireGuardDTO);
        }
    }
}
