/*
 * Keeps the core service's state in the Windows registry. Most of it sits under the application
 * key that RegistryBase opens: update bookkeeping, tokens, the profile, USP informations, machine
 * and device identity, and migration records. NRPT rules are written to the machine-wide
 * DnsPolicyConfig key instead. Many values go through the Protect extension before they are
 * written and through Unprotect after they are read, so both sides must use the same pair. Each
 * method opens its key, does its work and disposes the key within the call, so no handle is shared
 * between calls. Failures are handled differently per method: some report to an optional
 * Action<Exception> and return a default, some return null or empty, and the rest throw.
 */
using System.Runtime.Versioning;
using Microsoft.Win32;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.DTOs.Update;
using Solvelia.SSLVPN.Extensions;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Models.Nrpt;
using Solvelia.SSLVPN.Models.Settings;
using Solvelia.SSLVPN.Profiles;

namespace Solvelia.SSLVPN.RegistryProviders;

/// <summary>
/// The hive, view and the two connection actions go unchanged to RegistryBase, which supplies
/// OpenAppKey, OpenConnectionsKey and OpenSettingsKey to the methods below.
/// </summary>
[SupportedOSPlatform("Windows")]
/// <summary>
/// This registry provider is meant to be used only by the core service.
/// </summary>
/// <param name="hive">The parent hive</param>
/// <param name="view">The registry view</param>
/// <param name="setAction">The assosiated set action</param>
/// <param name="getAction">The associated get action</param>
public class ServiceRegistryProvider(
    RegistryHive hive,
    RegistryView view,
    Action<ConnectionDTO, RegistryKey, string[]> setAction,
    Action<ConnectionDTO, RegistryKey, string[]> getAction)
    : RegistryBase(hive, view, setAction, getAction), IServiceRegistryProvider
{
    /// <summary>
    /// Open the update key for managing update data.
    /// </summary>
    /// <returns>An opened <see cref="RegistryKey"/> of the <see cref="RegistryKeys.Update"/> </returns>
    private RegistryKey OpenUpdateDataKey() => OpenAppKey().CreateSubKey("Update", true)!;

    /// <summary>
    /// Open the token registry key for managing token data.
    /// </summary>
    /// <returns>An opened <see cref="RegistryKey"/> of the <see cref="RegistryKeys"/></returns>
    private RegistryKey OpenTokenKey() => OpenAppKey().CreateSubKey("Token", true)!;

    /// <summary>
    /// Open the profile registry key for managing profile data.
    /// </summary>
    /// <returns>An opened <see cref="RegistryKey"/> of the <see cref="RegistryKeys.Profile"/></returns>
    private RegistryKey OpenProfileKey() => OpenAppKey().CreateSubKey("Profile", true)!;

    /// <summary>
    /// Open the USP informations registry key for managing USP informations data.
    /// </summary>
    /// <returns>An opened <see cref="RegistryKey"/> of the <see cref="RegistryKeys.USPInformations"/></returns>
    private RegistryKey OpenUSPInformationsKey() => OpenAppKey().CreateSubKey("USPInformations", true)!;

    /// <summary>
    /// This key ignores the hive and view given to the constructor and always goes to LocalMachine.
    /// CreateSubKey creates DnsPolicyConfig when it is missing, so every NRPT method works on an
    /// existing key.
    /// </summary>
    private static RegistryKey OpenNrptBaseKey() => Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SYSTEM\\CurrentControlSet\\Services\\Dnscache\\Parameters\\DnsPolicyConfig")!;

    /// <summary>
    /// The token is written as the string returned by Protect. The method is synchronous and
    /// returns a completed task, so the async wrappers below never actually wait.
    /// </summary>
    private Task WriteTokenValue(string token, string valueName)
    {
        using var key = OpenTokenKey();
        var unencryptedData = token.Protect();
        key.SetValue(valueName, unencryptedData, RegistryValueKind.String);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Returns null when the value is missing or is not a string. Unprotect runs only on a stored
    /// string.
    /// </summary>
    private string? ReadTokenValue(string valueName)
    {
        using var key = OpenTokenKey();
        string? data = key.GetValue(valueName) as string;
        return data?.Unprotect();
    }

    /// <summary>
    /// Handles how new registry keys are written, interesting for updating the values.
    /// </summary>
    /// <param name="guid">The guid to create the guid path for</param>
    /// <returns>The combined string</returns>
    private static string GuidKeyPath(string guid) => @"{" + guid + "}";

    /// <summary>
    /// Reading all available NRPT subkey-guids that are already pre-created
    /// </summary>
    /// <param name="nrptBaseKey">The base nrpt registry key</param>
    /// <returns>A dictionary where the key is the rules dnsSuffix and the value the NrptRule guids string [we assume the vpn is using]</returns>
    private static Dictionary<string,NrptRule> GetAllPreCreatedNrptRules(RegistryKey nrptBaseKey)
    {
        // Keyed by DnsSuffix; when two subkeys produce the same suffix, the first one read is kept.
        var currentNrptsThatHaveVpn = new Dictionary<string,NrptRule>();
        // Each subkey name is a rule GUID in braces, as produced by GuidKeyPath. That name is
        // passed on so the rule can later be updated or deleted through it.
        var allExistingNrptSubKeys = nrptBaseKey.GetSubKeyNames();
        foreach (var guidKey in allExistingNrptSubKeys)
        {
            using var subKey = nrptBaseKey.OpenSubKey(guidKey);
            // A subkey can be listed but then fail to open, for example when it is removed in
            // between; such entries are skipped.
            if (subKey == null)
                continue;

            var valueNameGenericDnsServers = subKey.GetValue("GenericDNSServers");
            var ValueNameKeyValue = subKey.GetValue("Name");
            var nrptRule = NrptRule.FromRegistryValues(valueNameGenericDnsServers, ValueNameKeyValue, guidKey);
            currentNrptsThatHaveVpn.TryAdd(nrptRule.DnsSuffix, nrptRule);
        }
        return currentNrptsThatHaveVpn;
    }

    /// <summary>
    /// The count is stored as a protected decimal string. When no value exists, the empty fallback
    /// makes int.Parse throw FormatException, so callers must handle that case.
    /// </summary>
    public int GetUpdateCanceledValue()
    {
        using var key = OpenUpdateDataKey();
        var encryptedVal = key.GetValue("CanceledUpdates", null) as string;
        var unencryptedVal = encryptedVal?.Unprotect();
        unencryptedVal ??= string.Empty;

        return int.Parse(unencryptedVal);
    }

    public Task CreateProtectedTestData(Action<Exception>? action)
    {
        try
        {

            using var key = OpenConnectionsKey();

            // Test data is seeded only into an empty connections key. Any existing connection,
            // seeded or real, stops the whole seeding.
            if (key.GetSubKeyNames().Length != 0)
                return Task.CompletedTask;

            var connections = new List<ConnectionDTO>();

            // Five connections are created, named System-Test-Connection0 to
            // System-Test-Connection4, each under a fresh GUID and marked as system connections.
            for (var i = 0; i < 5; i++)
            {
                var dto = new ConnectionDTO
                {
                    Id = Guid.NewGuid().ToString(),
                    Name = $"System-Test-Connection{i}",
                    Config = Newtonsoft.Json.JsonConvert.SerializeObject(new OVPNConfig()),
                    RootCa = "System-Test-Ca",
                    PublicKey = "System-Test-Public-Key",
                    PrivateKey = "System-Test-Private-Key",
                    IsSystemConnection = bool.TrueString,
                    IsCloudControlled = bool.FalseString,
                    IsDeactivated = bool.FalseString,
                    IsFavorite = bool.FalseString,
                    ConnectOnStartup = bool.FalseString,
                    AutoReconnect = bool.FalseString,
                    UserName = "System-Test-Username",
                    UserPass = "System-Test-Userpass"
                };
                connections.Add(dto);
            }

            foreach (var connection in connections)
            {
                using var subKey = key.CreateSubKey(connection.Id);
                // The Id property is passed by name, so that value is excluded from the protected
                // values written into the subkey; the subkey's own name already carries it.
                connection.ProtectAndSetRegistryValues(subKey, nameof(ConnectionDTO.Id));
            }
        }
        catch (KeyNotFoundException ex)
        {
            // Both handlers forward the exception the same way. The method still returns a
            // completed task, so callers learn of failures only through the callback.
            action?.Invoke(ex);
        }
        catch (Exception ex)
        {
            action?.Invoke(ex);
        }

        return Task.CompletedTask;
    }

    public SystemSettingsDTO GetSettings(Action<Exception>? action)
    {
        try
        {
            var settings = new SystemSettingsDTO();
            using var key = OpenSettingsKey();
            settings.UnprotectAndGetRegistryValues(key);
            return settings;

        }
        catch (Exception ex)
        {
            action?.Invoke(ex);
            // On any failure a fresh, default SystemSettingsDTO is returned. Callers cannot tell
            // this apart from stored settings unless they pass a callback.
            return new SystemSettingsDTO();
        }
    }

    public void InitAccessRules(Action<Exception>? action)
    {
        try
        {
            using var key = OpenAppKey();

            // do not set it again
            if (key.GetAccessControl().AreAccessRulesProtected)
                return;
            
            key.SetSubKeyPermissions(); 
        }
        catch (Exception ex)
        {
            action?.Invoke(ex);
        }
    }

    /// <summary>
    /// Each key is opened and disposed right away. The Token and Profile openers call CreateSubKey,
    /// so after this call those keys exist even when nothing has been written to them yet.
    /// </summary>
    public void InitRegistryKeys(Action<Exception>? action)
    {
        try
        {
            using var connectionsKey = OpenConnectionsKey();
            using var settingsKey = OpenSettingsKey();
            using var tokenKey = OpenTokenKey();
            using var profileKey = OpenProfileKey();
        }
        catch (Exception ex)
        {
            action?.Invoke(ex);
        }
    }

    public bool SetSettings(SystemSettingsDTO settings, Action<Exception>? action)
    {
        try
        {
            using var key = OpenSettingsKey();
            settings.ProtectAndSetRegistryValues(key);
            return true;
        }
        catch (Exception ex)
        {
            action?.Invoke(ex);
            return false;
        }
    }

    public UpdateOutputDTO? ReadLastUpdate()
    {
        try
        {
            using var key = OpenUpdateDataKey();

            // The second argument is the default value returned when the value is missing.
            // RegistryValueKind.String is not a string, so the as-cast turns a missing value into
            // null and the code falls back to an empty string.
            var encryptedUpdate = key.GetValue("LastUpdate", RegistryValueKind.String) as string;
            var decryptedUpdate = encryptedUpdate?.Unprotect();
            decryptedUpdate ??= string.Empty;

            return Newtonsoft.Json.JsonConvert.DeserializeObject<UpdateOutputDTO>(decryptedUpdate);
        }
        catch (Exception)
        {
            // Every exception, including a failed Unprotect or malformed JSON, is turned into
            // null, the same result as having no stored update.
            return null;
        }
    }

    public int ReadRuntimeUpdateValue()
    {
        using var key = OpenAppKey();
        // A missing value throws InvalidOperationException. The cast needs a DWORD value, and any
        // other stored kind throws InvalidCastException.
        var val = key.GetValue("RuntimeUpdate") ?? throw new InvalidOperationException("Update value is empty.");
        return (int)val;
    }

    public void DeleteRuntimeUpdateValue()
    {
        using var key = OpenAppKey();
        // The one-argument DeleteValue throws ArgumentException when the value does not exist.
        key.DeleteValue("RuntimeUpdate");
    }

    public void DeleteUpdatedValue()
    {
        using var key = OpenAppKey();
        key.DeleteValue("Updated");
    }

    public void WriteUpdatedValue(int value)
    {
        using var key = OpenAppKey();
        key.SetValue("Updated", value, RegistryValueKind.DWord);
    }

    public int ReadUpdatedValue()
    {
        using var key = OpenAppKey();
        var val = key.GetValue("Updated") ?? throw new InvalidOperationException("Update value is empty.");
        return (int)val;
    }

    /// <summary>
    /// The given number is stored as it is, protected as a string; the caller computes the new
    /// count. GetUpdateCanceledValue reads it back.
    /// </summary>
    public void IncreaseUpdateCanceledValue(int canceledValue)
    {
        using var key = OpenUpdateDataKey();
        var encryptedVal = canceledValue.ToString().Protect();

            key.SetValue("CanceledUpdates", encryptedVal);
    }

    public void ResetUpdateCanceledValue()
    {
        using var key = OpenUpdateDataKey();
        // Throws ArgumentException when no count is stored.
        key.DeleteValue("CanceledUpdates");
    }

    public void WriteUpdateInfo(UpdateOutputDTO updateOutputDTO)
    {
        using var key = OpenUpdateDataKey();
        var encryptedStr = Newtonsoft.Json.JsonConvert.SerializeObject(updateOutputDTO).Protect();

        key.SetValue("LastUpdate", encryptedStr);
    }

    public void WriteNrptRule(NrptRule rule)
    {
        using var nrptBaseKey = OpenNrptBaseKey();

        // The GUID is wrapped in braces, so "1234" becomes the subkey "{1234}". CreateSubKey
        // reuses an existing rule key with that name, and the values below are then overwritten.
        using var subKey = nrptBaseKey.CreateSubKey(GuidKeyPath(rule.GuidString));
        if (subKey is null)
            return;

        subKey.SetValue("Comment", string.Empty, RegistryValueKind.String);
        // ConfigOptions and Version are fixed DWORD values written identically for every rule.
        subKey.SetValue("ConfigOptions", 8, RegistryValueKind.DWord);
        subKey.SetValue("DisplayName", string.Empty, RegistryValueKind.String);
        subKey.SetValue("GenericDNSServers", rule.DnsServersAsString , RegistryValueKind.String);
        subKey.SetValue("IPSECCARestrictions", string.Empty, RegistryValueKind.String);
        // Split with no arguments splits on whitespace. A suffix of "a.local b.local" is therefore
        // stored as the two strings "a.local" and "b.local".
        subKey.SetValue("Name", rule.DnsSuffix.Split(), RegistryValueKind.MultiString); // If set with split($) - each DNS-Suffix will be set
        subKey.SetValue("Version", 2, RegistryValueKind.DWord);
    }

    public Dictionary<string, NrptRule>? ReadAlreadyExistingNrptRules()
    {
        using var nrptBaseKey = OpenNrptBaseKey();
        // OpenNrptBaseKey creates the key, so this null branch is reached only if creation returns
        // null.
        if (nrptBaseKey is null)
            return null;

        return GetAllPreCreatedNrptRules(nrptBaseKey);
    }

    public void UpdateExistingRule(NrptRule rule)
    {
        using var nrptBaseKey = OpenNrptBaseKey();
        // The key is opened writable. When the rule's subkey does not exist the call does nothing
        // rather than creating it. Only the DNS servers change; the suffix and other values stay
        // as they are.
        using var subKey = nrptBaseKey.OpenSubKey(GuidKeyPath(rule.GuidString), true);
        if (subKey is null)
            return;

        subKey.SetValue("GenericDNSServers", rule.DnsServersAsString, RegistryValueKind.String);
    }

    public void DeleteNrptRule(string guid)
    {
        using var nrptBaseKey = OpenNrptBaseKey();
        if (nrptBaseKey is null)
            return;

        // With false as the second argument, a missing rule key is not an error.
        nrptBaseKey.DeleteSubKey(GuidKeyPath(guid), false);
    }

    public void SaveCreatedNrptState(string stateJson)
    {
        using var appkey = OpenAppKey();
        // The subkey and the value inside it share the name CreatedNrptState. The JSON is stored
        // protected and read back by GetCreatedNrptState.
        using var createdStateKey = appkey.CreateSubKey("CreatedNrptState");
        if (createdStateKey is null)
            return;

        createdStateKey.SetValue("CreatedNrptState", stateJson.Protect());
    }

    public string GetCreatedNrptState()
    {
        using var appkey = OpenAppKey();
        using var createdStateKey = appkey.OpenSubKey("CreatedNrptState");
        if (createdStateKey is null)
            return string.Empty;
       
        // A missing subkey or value yields an empty string. Callers should treat empty as having
        // no saved state.
        var encryptedState = createdStateKey.GetValue("CreatedNrptState")?.ToString()?.Unprotect();
        return encryptedState ?? string.Empty;
    }

    public void DeleteCreatedState()
    {
        using var appkey = OpenAppKey();
        // Removes the whole CreatedNrptState subkey and does not throw when it is already gone.
        appkey.DeleteSubKey("CreatedNrptState", false);
    }

    public string ReadCpuName()
    {
        using var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("HARDWARE\\DESCRIPTION\\System\\CentralProcessor\\0");
        if (key is null)
            return string.Empty;

        var value = key.GetValue("ProcessorNameString");
        if (value is null)
            return string.Empty;

        // TrimEnd removes trailing whitespace from the processor name. A missing key or value
        // yields an empty string.
        return value.ToString()?.TrimEnd() ?? string.Empty;
    }

    public int ReadCpuCoresCount()
    {
        using var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("HARDWARE\\DESCRIPTION\\System\\CentralProcessor");
        // The count is the number of subkeys under CentralProcessor, one per processor entry that
        // the system lists, such as 0, 1, 2. It is 0 when the key is missing.
        if (key is not null)
            return key.SubKeyCount;

        return 0;
    }

    /// <summary>
    /// The enrollment profile JSON is stored like the tokens, protected under the Token key as
    /// EnrollmentProfile.
    /// </summary>
    public async Task WriteEntrollmentProfile(string enrollmentProfileJsonString) => await WriteTokenValue(enrollmentProfileJsonString, "EnrollmentProfile");

    public async Task WriteRefreshToken(string jwtToken) => await WriteTokenValue(jwtToken, "RefreshToken");

    public async Task WriteAccessToken(string jwtToken) => await WriteTokenValue(jwtToken, "AccessToken");


    /// <summary>
    /// Returns null when nothing is stored and an empty string when reading or Unprotect throws, so
    /// callers can tell the two cases apart.
    /// </summary>
    public string? ReadEnrollmentProfile()
    {
        try
        {
            return ReadTokenValue("EnrollmentProfile");
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    public string? ReadRefreshToken()
    {
        try
        {
            return ReadTokenValue("RefreshToken");
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    public string? ReadAccessToken()
    {
        try
        {
            return ReadTokenValue("AccessToken");
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// When no AppGuid is stored, a new random id is returned each call and not saved;
    /// WriteMachineId must persist it. A stored "3F2504E0-4F89-11D3-9A0C-0305E82C3301" is returned
    /// as "3f2504e04f8911d39a0c0305e82c3301".
    /// </summary>
    public string GetMachineId()
    {
        using var settingsKey = OpenAppKey();
        var guid = settingsKey.GetValue("AppGuid") as string;
        if (string.IsNullOrEmpty(guid))
        {
            var newGuid = Guid.NewGuid();
            return newGuid.ToString().Replace("-", string.Empty).ToLowerInvariant();
        }
        return guid.Replace("-", string.Empty).ToLowerInvariant();
    }

    public void WriteMachineId(string id)
    {
        using var settingsKey = OpenAppKey();
        // The id is stored exactly as given. The dash removal and lower-casing happen only when
        // GetMachineId reads it.
        settingsKey.SetValue("AppGuid", id);                                                
    }

    public string? ReadMachineCheksum()
    {
        using var settingsKey = OpenAppKey();
        // The checksum is stored and read without Protect. The result is null when the value is
        // missing.
        return settingsKey.GetValue("Checksum") as string;
    }

    public void WriteMachineCheksum(string id)
    {
        using var settingsKey = OpenAppKey();
        settingsKey.SetValue("Checksum", id);
    }

    #region Move
    public ValueTask WriteProfileAsync(ProfileDTO profileDTO)
    {
        using var profileKey = OpenProfileKey();
        // The profile's values are protected and written into the Profile key. ReadProfile reads
        // them back with the matching Unprotect call.
        profileDTO.ProtectAndSetRegistryValues(profileKey);
        return ValueTask.CompletedTask;
    }

    public Profile ReadProfile()
    {
        var profileDTO = new ProfileDTO();

        using var profileKey = OpenProfileKey();
        // When the Profile key did not exist, the opener has just created it empty. The DTO then
        // keeps its defaults before ToProfile builds the Profile from it.
        profileDTO.UnprotectAndGetRegistryValues(profileKey);
        return profileDTO.ToProfile();
    }

    /// <summary>
    /// The one-argument DeleteSubKey throws ArgumentException when no Profile key exists.
    /// </summary>
    public void DeleteProfile() => OpenAppKey().DeleteSubKey("Profile");
    public void WriteConnectionChecksum(string connectionId, string checksum)
    {
        using var settingsKey = OpenConnectionsKey();

        // The per-connection subkey is created when missing, so a checksum can be written before
        // the connection's other values.
        using var subKey = settingsKey.CreateSubKey(connectionId, true);
        if (subKey is null)
            return;

        subKey.SetValue("Checksum", checksum, RegistryValueKind.String);
    }

    public string ReadConnectionChecksum(string connectionId)
    {
        using var settingsKey = OpenConnectionsKey();

        using var subKey = settingsKey.OpenSubKey(connectionId, true);
        // A missing subkey or value gives an empty string, because the default argument is not a
        // string and the as-cast yields null.
        return (subKey?.GetValue("Checksum", RegistryValueKind.String) as string) ?? string.Empty;
    }

    public void WriteDeviceKeys(string privateKey, string publicKey)
    {
        using var appkey = OpenAppKey();
        // Both device keys are stored as plain strings, without Protect.
        appkey.SetValue("DevicePrivateKey", privateKey, RegistryValueKind.String);
        appkey.SetValue("DevicePublicKey", publicKey, RegistryValueKind.String);
    }

    public Tuple<string, string> ReadDeviceKeys()
    {
        using var appkey = OpenAppKey();

        // Item1 holds the private key and Item2 the public key. Each is empty when missing.
        return new Tuple<string, string>(
            (appkey.GetValue("DevicePrivateKey", RegistryValueKind.String) as string) ?? string.Empty,
            (appkey.GetValue("DevicePublicKey", RegistryValueKind.String) as string) ?? string.Empty
            );
    }

    public ValueTask DeleteDeviceKeysAsync()
    {
        using var appkey = OpenAppKey();

        // Each DeleteValue throws when its value is missing. If the private key is absent, the
        // public key is left in place.
        appkey.DeleteValue("DevicePrivateKey");
        appkey.DeleteValue("DevicePublicKey");

        return ValueTask.CompletedTask;
    }

    public ValueTask DeleteCloudTokenValuesAsync()
    {
        using (RegistryKey? appkey = OpenAppKey())
            appkey.DeleteSubKey("Token");

        return ValueTask.CompletedTask;
    }

    public USPInformationsDTO ReadUSPInformations()
    {

        // The opener creates the key when missing, so an empty key leaves the DTO with its
        // defaults.
        using var uspInformations = OpenUSPInformationsKey();
        var enrollmentInformationsDTO = new USPInformationsDTO();

        enrollmentInformationsDTO.UnprotectAndGetRegistryValues(uspInformations);

        return enrollmentInformationsDTO;
    }

    public ValueTask WriteUSPInformationsAsync(USPInformationsDTO enrollmentInformationsDTO)
    {
        // A null DTO is rejected before any key is opened, so the registry is never touched in
        // that case.
        if (enrollmentInformationsDTO is null)
            throw new InvalidOperationException("Enrollment informations is (null)");

        using var uspInformations = OpenUSPInformationsKey();

        enrollmentInformationsDTO.ProtectAndSetRegistryValues(uspInformations);

        return ValueTask.CompletedTask;
    }

    public ValueTask DeleteUSPInformationsAsync()
    {
        using var key = OpenAppKey();

        // Throws ArgumentException when the USPInformations key is absent.
        key.DeleteSubKey("USPInformations");

        return ValueTask.CompletedTask;
    }

    public ValueTask ConnectionWasMigrated(string connectionName, string importPath)
    {
        using var appKey = OpenAppKey();
        // Each migrated connection gets its own subkey named after it. A backslash in the name
        // creates deeper nesting instead of a single entry.
        using var migrationsKey = appKey.CreateSubKey("Migrations\\" + connectionName);
        migrationsKey!.SetValue("Path", importPath.Protect());
        return ValueTask.CompletedTask;
    }

    public List<string> GetMigratedConnections()
    {
        using var appKey = OpenAppKey();
        using var migrationsKey = appKey?.OpenSubKey("Migrations");
        var ret = new List<string>();
        if (migrationsKey == null)
            return ret;

        // Results follow the order of GetSubKeyNames. Only the import paths are returned, not the
        // connection names.
        var subKeyNames = migrationsKey.GetSubKeyNames();

        foreach (var subKeyName in subKeyNames)
        {
            using var subKey = migrationsKey.OpenSubKey(subKeyName);
            // A subkey that cannot be opened, or has no Path value, contributes an empty string
            // that is then passed to Unprotect.
            var value = subKey?.GetValue("Path", RegistryValueKind.String) as string ?? string.Empty;
            value = value.Unprotect();

            ret.Add(value);
        }

        return ret;
    }
    #endregion
}
