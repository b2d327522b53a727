/*
 * Turns a cloud WireGuard job plus a private key into a cloud-controlled system Connection and
 * returns its safe DTO. Every peer's endpoint becomes a RemoteServer. The public key, keepalive
 * and allowed IPs come only from the first peer, and the address comes only from the first
 * interface address. MapAsync never awaits anything and returns an already completed task.
 */
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.ApplyConnection;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Extensions;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Utilities;
using System.Net;
using System.Security;

namespace Solvelia.SSLVPN.Worker.Mappers;

internal static class ApplyVpnMapper
{
    /// <summary>
    /// For a host name, Name and IP both hold the parsed name. A missing port or port 0 leaves Port
    /// empty, while 51820 becomes "51820". A parse failure throws and aborts the whole mapping.
    /// </summary>
    private static RemoteServer ParseFQDN(string input)
    {
        if (!IpAddressUtility.TryParseFQDN(input, out string? fqdn, out int? port))
        {
            throw new InvalidOperationException("Invalid peer endpoint.");
        }

        RemoteServer remoteServer = new RemoteServer
        {
            Name = fqdn ?? string.Empty,
            IP = fqdn ?? string.Empty,
            Port = port == null || port == 0 ? string.Empty : port.ToString() ?? string.Empty
        };

        return remoteServer;
    }
    private static RemoteServer ParseIPAddress(string input)
    {
        // The parsed address is written as text into both Name and IP. Port 0 becomes an empty
        // string, just as in the host-name case.
        if (!IpAddressUtility.TryParseIPAddress(input, out IPAddress? parsedIpAddress, out int port))
        {
            throw new InvalidOperationException("Invalid peer endpoint.");
        }

        RemoteServer remoteServer = new RemoteServer
        {
            Name = parsedIpAddress?.ToString() ?? string.Empty,
            IP = parsedIpAddress?.ToString() ?? string.Empty,
            Port = port == 0 ? string.Empty : port.ToString()
        };

        return remoteServer;
    }
    private static RemoteServer ParseEndpoint(string input)
    {
        // Anything that IsFQDN rejects is parsed as an IP address, so an invalid endpoint throws
        // "Invalid peer endpoint." from whichever parser it reaches.
        return IpAddressUtility.IsFQDN(input) ? ParseFQDN(input) : ParseIPAddress(input);
    }
    public static Task<ConnectionSafeDTO> MapAsync(WireGuardDTO wireGuardDTO, SecureString privateKey)
    {
        // First() throws on an empty Peers list, as First() on Addresses does below, so a job
        // needs at least one peer and one address.
        WireGuardPeersDTO wireGuardPeer = wireGuardDTO.Peers.First();

        List<RemoteServer> remoteServers = [];
        foreach (WireGuardPeersDTO wi in wireGuardDTO.Peers)
        {
            remoteServers.Add(ParseEndpoint(wi.Endpoint));
        }

        Connection connection = new Connection
        {
            Id = wireGuardDTO.Id,
            ImportType = ImportTypeEnum.Wireguard,
            IsCloudControlled = true,
            IsSystemConnection = true,
            Name = wireGuardDTO.Name,
            ConnectOnStartup = wireGuardDTO.Options.IsMonitoring,
            AutoReconnect = wireGuardDTO.Options.IsMonitoring,
            PreLogon = wireGuardDTO.Options.ConnectOnClientStartup,
            ForcePin = wireGuardDTO.Options.ForcePinOnFirstStart,
            PrivateKey = privateKey.Copy(),
            PublicKey = SecureStringConverter.ConvertToSecureString(wireGuardPeer.PublicKey)
        };

        connection.Config = new WireguardConfig
        {
            ImportType = ImportTypeEnum.Wireguard,
            Address = wireGuardDTO.Interface.Addresses.First(),
            MTU = wireGuardDTO.Interface.Mtu,
            DNS = [.. wireGuardDTO.Interface.DnsServer],
            PersistentKeepalive = wireGuardPeer.PersistentKeepalive.ToString(),
            AllowedIPs = [.. wireGuardPeer.AllowedIPs],
            RemoteServers = remoteServers
        };

        ConnectionSafeDTO connectionSafeDTO = connection.ToSafeDTO();

        return Task.FromResult(connectionSafeDTO);
    }
}
