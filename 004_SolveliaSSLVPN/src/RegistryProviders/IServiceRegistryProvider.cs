/*
 * Windows-only service store that extends the shared connection contract with system settings,
 * cloud enrollment data and tokens, machine identity, device keys, update counters, NRPT rules and
 * migration records. Most values come in write, read and delete groups that work on one stored
 * item. Some calls are async (Task or ValueTask) while their read counterparts are synchronous.
 */
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.DTOs.Update;
using Solvelia.SSLVPN.Models.Nrpt;
using Solvelia.SSLVPN.Profiles;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.RegistryProviders;

[SupportedOSPlatform("Windows")]
public interface IServiceRegistryProvider : IRegistryBase
{
    /// <summary>
    /// Each optional Action&lt;Exception&gt; defaults to null, so a caller that passes nothing
    /// supplies no exception handler.
    /// </summary>
    public void InitAccessRules(Action<System.Exception> action = default);
    public void InitRegistryKeys(Action<Exception> action = default);
    /// <summary>
    /// Returns a bool, unlike the void setup methods above it.
    /// </summary>
    public bool SetSettings(SystemSettingsDTO settings, Action<Exception> action = default);
    public SystemSettingsDTO GetSettings(Action<Exception> action = default);
    public Task CreateProtectedTestData(Action<Exception> action = default);
    public UpdateOutputDTO ReadLastUpdate();
    /// <summary>
    /// Enrollment profile, refresh token and access token each have a Task write method and a
    /// synchronous string read.
    /// </summary>
    public Task WriteEntrollmentProfile(string enrollmentProfileJsonString);
    public Task WriteRefreshToken(string jwtToken);
    public Task WriteAccessToken(string jwtToken);
    public string ReadEnrollmentProfile();
    public string ReadRefreshToken();
    public string ReadAccessToken();
    public string ReadCpuName();
    public int ReadCpuCoresCount();
    public string GetMachineId();
    public void WriteMachineId(string id);
    public string ReadMachineCheksum();
    public void WriteMachineCheksum(string id);
    public ValueTask WriteProfileAsync(ProfileDTO profileDTO);
    public Profile ReadProfile();
    public void DeleteProfile();
    public void WriteConnectionChecksum(string connectionId, string checksum);
    public string ReadConnectionChecksum(string connectionId);
    public void WriteDeviceKeys(string privateKey, string publicKey);
    /// <summary>
    /// Returns the two keys as one string pair.
    /// </summary>
    public Tuple<string, string> ReadDeviceKeys();
    public ValueTask DeleteDeviceKeysAsync();
    public ValueTask DeleteCloudTokenValuesAsync();
    public int ReadRuntimeUpdateValue();
    public void DeleteRuntimeUpdateValue();
    public void WriteUpdatedValue(int value);
    public int ReadUpdatedValue();
    public void DeleteUpdatedValue();
    /// <summary>
    /// The canceled-update count can be raised by a given amount, reset, or read.
    /// </summary>
    public void IncreaseUpdateCanceledValue(int canceledValue);
    public void ResetUpdateCanceledValue();
    public int GetUpdateCanceledValue();
    public void WriteUpdateInfo(UpdateOutputDTO updateOutputDTO);
    public void WriteNrptRule(NrptRule rule);
    /// <summary>
    /// Rules come back keyed by string, while DeleteNrptRule takes a guid string.
    /// </summary>
    public Dictionary<string, NrptRule> ReadAlreadyExistingNrptRules();
    public void UpdateExistingRule(NrptRule rule);
    public void DeleteNrptRule(string guid);
    public void SaveCreatedNrptState(string stateJson);
    public string GetCreatedNrptState();
    public void DeleteCreatedState();
    public USPInformationsDTO ReadUSPInformations();
    public ValueTask WriteUSPInformationsAsync(USPInformationsDTO cloudContextDTO);
    public ValueTask DeleteUSPInformationsAsync();
    /// <summary>
    /// Records a migrated connection's name and import path, which GetMigratedConnections reads
    /// back as a string list.
    /// </summary>
    public ValueTask ConnectionWasMigrated(string connectionName, string importPath);
    public List<string> GetMigratedConnections();
}
