/*
 * Manages Windows NRPT (Name Resolution Policy Table) rules for VPN connections, keyed by DNS
 * suffix and written through a registry provider. It also keeps a persisted record of which DNS
 * server IPs each connection added to which rule. With split DNS on, adding a connection either
 * merges its IPs into the rule that already exists for its suffix or creates a new rule, and then
 * clears the DNS servers on the VPN adapter through WMI. Removing a connection takes out only the
 * IPs it added, hands shared IPs to other connections on the same rule, and then updates or
 * deletes the rule. CleanUpCreatedNrptRules reloads the saved record and undoes each connection in
 * it.
 */
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Models.Nrpt;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Worker.Stores;
using Newtonsoft.Json;
using System.Management;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Handler;

[SupportedOSPlatform("Windows")]
internal class NrptRuleHandler
{
    private readonly NrptRuleStore _nrptRuleStore;
    private readonly IServiceRegistryProvider _serviceRegistryProvider;
    private readonly IServiceLogger _serviceLogger;
    private readonly ServiceStore _serviceStore;

    public NrptRuleHandler(NrptRuleStore store, ServiceStore serviceStore, IServiceRegistryProvider serviceRegistryProvider, IServiceLogger serviceLogger)
    {
        _nrptRuleStore = store;
        _serviceStore = serviceStore;
        _serviceRegistryProvider = serviceRegistryProvider;
        _serviceLogger = serviceLogger;
    }

    /// <summary>
    /// Rereads the rules now in the registry into the store, and a null read keeps the previous
    /// map. It returns a completed task, so awaiting it adds no asynchrony.
    /// </summary>
    private Task UpdateExistingNrptRules()
    {
        var rules = _serviceRegistryProvider.ReadAlreadyExistingNrptRules();
        if (rules is not null)
            _nrptRuleStore.PreExistingNrptRules = rules;

        return Task.CompletedTask;
    }

    /// <summary>
    /// Returns the tracked info for a connection and creates it on first sight, with every IP the
    /// connection reports stored as AllIps. An entry that already exists is returned as it is,
    /// without refreshing its suffix or IPs.
    /// </summary>
    private CreatedNrptConnectionInfo GetOrCreateConnection(NrptConnectionObject nrptConnectionObject)
    {
        if (!_nrptRuleStore.State.Connections.TryGetValue(nrptConnectionObject.ConnectionId, out var conn))
        {
            conn = new CreatedNrptConnectionInfo
            {
                ConnectionId = nrptConnectionObject.ConnectionId,
                DnsSuffix = nrptConnectionObject.DnsSuffix,
                AllIps = nrptConnectionObject.IPAddresses.ToHashSet()
            };
            _nrptRuleStore.State.Connections[nrptConnectionObject.ConnectionId] = conn;
        }
        return conn;
    }

    /// <summary>
    /// Works the same way for rules, keyed by GUID string, so every connection on one rule shares
    /// the same tracking object.
    /// </summary>
    private CreatedNrptRule GetOrCreateRule(NrptRule nrptRule)
    {
        if (!_nrptRuleStore.State.Rules.TryGetValue(nrptRule.GuidString, out var rule))
        {
            rule = new CreatedNrptRule
            {
                Guid = nrptRule.GuidString,
                DnsSuffix = nrptRule.DnsSuffix
            };
            _nrptRuleStore.State.Rules[nrptRule.GuidString] = rule;
        }
        return rule;
    }

    private void CreateRule(NrptRule rule) => _serviceRegistryProvider.WriteNrptRule(rule);
    private void UpdateNrptRule(NrptRule rule) => _serviceRegistryProvider.UpdateExistingRule(rule);
    private void DeleteNrptRule(string guid) => _serviceRegistryProvider.DeleteNrptRule(guid);

    /// <summary>
    /// Copies both dictionaries into a new state object, serializes it to JSON and stores the JSON
    /// through the registry provider.
    /// </summary>
    private void SaveCreatedNrptState()
    {
        var stateJson = JsonConvert.SerializeObject(new CreatedNrptState
        {
            Connections = _nrptRuleStore.State.Connections.ToDictionary(),
            Rules = _nrptRuleStore.State.Rules.ToDictionary(),
            Version = _nrptRuleStore.State.Version,
        });
        _serviceRegistryProvider.SaveCreatedNrptState(stateJson);
    }

    /// <summary>
    /// Registry rules are read first so that each saved connection can be matched by suffix to the
    /// rule now in the registry.
    /// </summary>
    public void CleanUpCreatedNrptRules()
    {
        UpdateExistingNrptRules();

        var stateJson = _serviceRegistryProvider.GetCreatedNrptState();
        var state = JsonConvert.DeserializeObject<CreatedNrptState>(stateJson);

        // A null result ends the cleanup and leaves the in-memory state as it was.
        if (state is null)
            return;

        _nrptRuleStore.State = state;

        foreach (var connectionInfo in state.Connections.Values)
        {
            ProcessCleanupConnection(connectionInfo);
        }
    }

    /// <summary>
    /// A connection whose suffix has no rule in the registry is skipped and stays in state.
    /// Otherwise its added IPs come out of the rule, its tracking is dropped, and the rule is
    /// rewritten if servers remain or deleted if none do. No IP is handed to another connection
    /// here.
    /// </summary>
    private void ProcessCleanupConnection(CreatedNrptConnectionInfo connectionInfo)
    {
        if (!_nrptRuleStore.PreExistingNrptRules.TryGetValue(connectionInfo.DnsSuffix, out var existingNrptRule))
            return;

        RemoveIpsFromRule(connectionInfo, existingNrptRule);
        TryCleanupState(connectionInfo.ConnectionId);

        // The registry is written even when no IP was removed.
        if (existingNrptRule.DnsServers.Count > 0)
        {
            UpdateNrptRule(existingNrptRule);
        }
        else
        {
            DeleteNrptRule(existingNrptRule.GuidString);
        }
    }

    /// <summary>
    /// Drops this connection from its rule's users and removes the rule from state once no users
    /// remain, and CleanupState then removes the connection and saves or deletes the persisted
    /// state. If either lookup fails, state is left unchanged.
    /// </summary>
    private void TryCleanupState(string connectionId)
    {
        TryGetConnectionAndRule(connectionId, out var connection, out var rule);
        if (connection is not null && rule is not null)
        {
            rule.UsedConnections.Remove(connection.ConnectionId);
            if (rule.UsedConnections.Count == 0)
                _nrptRuleStore.State.Rules.Remove(rule.Guid);

            CleanupState(connectionId, connection, rule);
        }
    }

    private static void RemoveIpsFromRule(CreatedNrptConnectionInfo connectionInfo, NrptRule rule)
    {
        foreach (var addedIp in connectionInfo.AddedIps)
        {
            rule.DnsServers.Remove(addedIp);
        }
    }

    /// <summary>
    /// Finds the IP-enabled adapter whose SettingID matches the interface GUID, ignoring case, and
    /// clears its DNS list. Failures are logged, not thrown, so callers carry on.
    /// </summary>
    private void RemoveDnsFromVpnInterface(string interfaceGuid, string interfaceName)
    {
        try
        {
            var query = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = TRUE");

            foreach (ManagementObject mo in query.Get().Cast<ManagementObject>())
            {
                // A missing SettingID becomes an empty string instead of throwing.
                var networkInterfaceGuid = mo["SettingID"]?.ToString() ?? "";
                if (string.Equals(networkInterfaceGuid, interfaceGuid, StringComparison.OrdinalIgnoreCase))
                {
                    HandleDnsRemoval(mo, interfaceName);
                    return;
                }
            }
            
            _serviceLogger.LogError($"Failed removing DNS servers from vpn-interface '{interfaceName}', guid not found.", "");
        }
        catch (Exception ex)
        {
            _serviceLogger.LogError($"An exception occured while removing DNS servers from vpn-interface '{interfaceName}', exception: {ex.Message}", "");
        }
    }

    private void HandleDnsRemoval(ManagementObject managementObject, string interfaceName)
    {
        // SetDNSServerSearchOrder with no arguments clears the adapter's static DNS servers. WMI
        // returns 0 on success, and any other value is logged as the exit code.
        var result = managementObject.InvokeMethod("SetDNSServerSearchOrder", null);
        if (result is not null && Convert.ToUInt32(result) == 0)
        {
            _serviceLogger.LogInfo($"Removed DNS servers from vpn-interface '{interfaceName}'", "");
        }
        else
        {
            _serviceLogger.LogError($"Failed removing DNS servers from vpn-interface '{interfaceName}', exitcode: {result}", "");
        }
    }

    /// <summary>
    /// Merges this connection into a rule that already exists for its suffix. It tracks the rule
    /// and the connection, adds the missing IPs, records the connection as a user and persists
    /// state, and it writes the rule only when IPs were added.
    /// </summary>
    private void EditExistingRule(NrptConnectionObject nrptConnectionObject, NrptRule existingNrptRule)
    {
        try
        {
            var rule = GetOrCreateRule(existingNrptRule);
            var conn = GetOrCreateConnection(nrptConnectionObject);

            // Overwrites any GUID the connection was linked to before.
            conn.NrptGuid = existingNrptRule.GuidString;

            var addedIps = AddMissingIps(existingNrptRule, conn, nrptConnectionObject);

            rule.UsedConnections.Add(nrptConnectionObject.ConnectionId);

            // State is saved before the registry write, so the added IPs stay recorded for later
            // removal even if the write fails.
            SaveCreatedNrptState();

            HandleRuleUpdateLogging(existingNrptRule, addedIps);

            // Adapter DNS is cleared only while the rule has at least one server, so the adapter
            // is not left with no resolver.
            if (existingNrptRule.DnsServers.Count > 0)
                RemoveDnsFromVpnInterface(nrptConnectionObject.InterfaceGuid, nrptConnectionObject.InterfaceName);
        }
        catch (Exception ex)
        {
            _serviceLogger.LogError($"An ecxeption occured while editing nrpt rule, excpetion: {ex.Message}", "");
        }
    }

    /// <summary>
    /// Adds only the IPs that are not yet in the rule and records each one on the connection and in
    /// the returned list. For example, a rule with {A} and connection IPs {A, B} becomes {A, B},
    /// AddedIps gains B, and the method returns [B]. A still belongs to whoever added it.
    /// </summary>
    private static List<string> AddMissingIps(NrptRule rule, CreatedNrptConnectionInfo connection, NrptConnectionObject obj)
    {
        var addedIps = new List<string>();
        foreach (var ip in obj.IPAddresses)
        {
            if (!rule.DnsServers.Contains(ip))
            {
                rule.DnsServers.Add(ip);
                connection.AddedIps.Add(ip);
                addedIps.Add(ip);
            }
        }
        return addedIps;
    }

    /// <summary>
    /// The registry rule is rewritten only when at least one IP was added.
    /// </summary>
    private void HandleRuleUpdateLogging(NrptRule rule, List<string> addedIps)
    {
        if (addedIps.Count > 0)
        {
            UpdateNrptRule(rule);
            _serviceLogger.LogInfo("Updated nrpt rule.", "");
        }
        else
        {
            _serviceLogger.LogInfo("Nrpt rule already exists.", "");
        }
    }

    /// <summary>
    /// Does nothing when split DNS is off. Exceptions from the whole flow are caught and logged,
    /// not rethrown.
    /// </summary>
    public async Task AddOrUpdateNrptRule(NrptConnectionObject nrptConnectionObject)
    {
        if (!_serviceStore.SystemSettings.SplitDns)
            return;

        try
        {
            await UpdateExistingNrptRules();

            // The lookup is by DNS suffix, so all connections with the same suffix share one rule,
            // including rules that were in the registry before.
            if (_nrptRuleStore.PreExistingNrptRules.TryGetValue(nrptConnectionObject.DnsSuffix, out var existingNrptRule))
            {
                EditExistingRule(nrptConnectionObject, existingNrptRule);
            }
            else
            {
                await CreateNewNrptRule(nrptConnectionObject);
            }
        }
        catch (Exception ex)
        {
            await _serviceLogger.LogError($"An excpetion occured while adding nrpt rule, excpetion: {ex.Message}", "");
        }
    }

    private async Task CreateNewNrptRule(NrptConnectionObject nrptConnectionObject)
    {
        // The rule gets an upper-case GUID string and a copy of the connection's IPs as its
        // servers.
        var newNrptRule = new NrptRule
        {
            GuidString = Guid.NewGuid().ToString().ToUpper(),
            DnsSuffix = nrptConnectionObject.DnsSuffix,
            DnsServers = nrptConnectionObject.IPAddresses.ToHashSet()
        };

        var rule = GetOrCreateRule(newNrptRule);
        var conn = GetOrCreateConnection(nrptConnectionObject);

        rule.UsedConnections.Add(conn.ConnectionId);
        conn.NrptGuid = newNrptRule.GuidString;
        // Every IP counts as added by this connection because the rule is new, so all of them are
        // removed when it goes.
        conn.AddedIps = newNrptRule.DnsServers.ToHashSet();
        conn.AllIps = nrptConnectionObject.IPAddresses.ToHashSet();

        // State is persisted before the rule is written to the registry.
        SaveCreatedNrptState();
        CreateRule(newNrptRule);
        await _serviceLogger.LogInfo("Created nrpt rule.", "");
        RemoveDnsFromVpnInterface(nrptConnectionObject.InterfaceGuid, nrptConnectionObject.InterfaceName);
    }

    /// <summary>
    /// Undoes one connection's share of a rule. It returns quietly when the connection has no
    /// tracking or its suffix has no rule in the registry. Exceptions are logged, not rethrown.
    /// </summary>
    public async Task RemoveOrUpdateNrptRule(string connectionId)
    {
        try
        {
            if (!TryGetConnectionAndRule(connectionId, out var connection, out var rule))
                return;

            if (rule is null)
                return;

            if (connection is null)
                return;

            await UpdateExistingNrptRules();

            if (!TryGetExistingRule(rule, out var existingRule))
                return;

            if (existingRule is null)
                return;

            // Removing this user first lets CleanupState drop the rule from state once no users
            // remain.
            rule.UsedConnections.Remove(connectionId);

            var removed = ProcessIpRemoval(connectionId, connection, rule, existingRule);
            await HandleRuleAfterRemoval(existingRule, removed);
            CleanupState(connectionId, connection, rule);
        }
        catch (Exception ex)
        {
            await _serviceLogger.LogError($"An exception oocured while removing nrpt rule, exception: {ex.Message}", "");
        }
    }

    /// <summary>
    /// Returns true only when both the connection and its rule are found. When only the rule is
    /// missing, the connection out value is still set.
    /// </summary>
    private bool TryGetConnectionAndRule(string connectionId, out CreatedNrptConnectionInfo? connection, out CreatedNrptRule? rule)
    {
        if (!_nrptRuleStore.State.Connections.TryGetValue(connectionId, out connection))
        {
            _serviceLogger.LogInfo("No connectionInfo for nrpt rule was found for this connection", "");
            rule = null;
            return false;
        }

        if (!_nrptRuleStore.State.Rules.TryGetValue(connection.NrptGuid, out rule))
        {
            _serviceLogger.LogInfo("There is no nrpt rule in state for this connection", "");
            return false;
        }
        return true;
    }

    private bool TryGetExistingRule(CreatedNrptRule rule, out NrptRule? existingRule)
    {
        if (!_nrptRuleStore.PreExistingNrptRules.TryGetValue(rule.DnsSuffix, out existingRule))
        {
            _serviceLogger.LogInfo("No existing nrpt rule was found for this connection", "");
            return false;
        }
        return true;
    }

    /// <summary>
    /// For each IP this connection added, ownership passes to another user of the rule that also
    /// reports the IP; otherwise the IP is removed from the registry rule. For example, if the
    /// connection added {B, C} and another connection on the rule has AllIps {B}, B moves to the
    /// other connection and stays in the rule, C is removed, and the method returns 1.
    /// </summary>
    private int ProcessIpRemoval(string connectionId, CreatedNrptConnectionInfo connection, CreatedNrptRule rule, NrptRule existingRule)
    {
        int removed = 0;
        foreach (var ip in connection.AddedIps.ToList())
        {
            if (!TransferIpIfNeeded(connectionId, rule, ip))
            {
                if (existingRule.DnsServers.Contains(ip))
                {
                    existingRule.DnsServers.Remove(ip);
                    removed++;
                }
            }
        }
        return removed;
    }

    /// <summary>
    /// The first other user whose AllIps contains the IP takes it over. Users listed in
    /// UsedConnections but missing from state are skipped.
    /// </summary>
    private bool TransferIpIfNeeded(string connectionId, CreatedNrptRule rule, string ip)
    {
        foreach (var otherConnectionId in rule.UsedConnections)
        {
            if (otherConnectionId == connectionId)
                continue;

            if (_nrptRuleStore.State.Connections.TryGetValue(otherConnectionId, out var otherConnectionInfo))
            {
                if (otherConnectionInfo.AllIps.Contains(ip))
                {
                    otherConnectionInfo.AddedIps.Add(ip);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// If nothing was removed, the registry is left untouched. Otherwise the rule is rewritten
    /// while servers remain and deleted once it is empty.
    /// </summary>
    private async Task HandleRuleAfterRemoval(NrptRule existingRule, int removed)
    {
        if (removed <= 0) return;

        if (existingRule.DnsServers.Count > 0)
        {
            UpdateNrptRule(existingRule);
            await _serviceLogger.LogInfo("Updated nrpt rule", "");
        }
        else
        {
            DeleteNrptRule(existingRule.GuidString);
            await _serviceLogger.LogInfo("Deleted nrpt rule", "");
        }
    }

    /// <summary>
    /// Removes the connection, and removes the rule only when it has no users left. When both maps
    /// are empty, the persisted state is deleted instead of saving an empty record.
    /// </summary>
    private void CleanupState(string connectionId, CreatedNrptConnectionInfo connection, CreatedNrptRule rule)
    {
        _nrptRuleStore.State.Connections.Remove(connectionId);
        if (rule.UsedConnections.Count == 0)
            _nrptRuleStore.State.Rules.Remove(rule.Guid);

        if (_nrptRuleStore.State.Rules.Count == 0 &&  _nrptRuleStore.State.Connections.Count == 0)
        {
            _serviceRegistryProvider.DeleteCreatedState();
            return;
        }
        SaveCreatedNrptState();
    }
}
