namespace Solvelia.SSLVPN.Models.Nrpt;

/// <summary>
/// A name resolution policy rule: the DNS servers used for one DNS suffix. Stored under the
/// DnsPolicyConfig key as a "{guid}" subkey.
/// </summary>
public class NrptRule
{
    /// <summary>
    /// The rule's GUID without braces.
    /// </summary>
    public string GuidString { get; set; } = string.Empty;

    /// <summary>
    /// The suffix (namespace) the rule applies to, e.g. ".corp.local"; several are separated by
    /// spaces.
    /// </summary>
    public string DnsSuffix { get; set; } = string.Empty;

    public HashSet<string> DnsServers { get; set; } = [];

    /// <summary>
    /// The servers as the registry's GenericDNSServers value holds them, separated by ';'.
    /// </summary>
    public string DnsServersAsString => string.Join(";", DnsServers);

    /// <summary>
    /// Builds a rule from a subkey's GenericDNSServers and Name values and the subkey name.
    /// </summary>
    /// <param name="genericDnsServers">The GenericDNSServers value: servers separated by ';'.</param>
    /// <param name="name">The Name value: a multi-string of suffixes.</param>
    /// <param name="guidKey">The subkey name, "{guid}".</param>
    public static NrptRule FromRegistryValues(object? genericDnsServers, object? name, string guidKey)
    {
        var servers = (genericDnsServers as string ?? string.Empty)
            .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        var suffix = name switch
        {
            string[] names => string.Join(" ", names),
            string single => single,
            _ => string.Empty
        };

        return new NrptRule
        {
            GuidString = guidKey.Trim('{', '}'),
            DnsSuffix = suffix,
            DnsServers = servers.ToHashSet()
        };
    }
}
