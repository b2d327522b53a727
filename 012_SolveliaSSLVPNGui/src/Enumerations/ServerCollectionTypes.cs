/*
 * Four internal constants; AllowedIps is zero, the default, and DnsServers is three.
 */
namespace Solvelia.SSLVPN.Gui.Enumerations;

internal enum ServerCollectionTypes
{
  AllowedIps,
  RemoteServers,
  EndpointServers,
  DnsServers
}
