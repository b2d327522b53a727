/*
 * Five named constants for detail messages, numbered zero to four in declaration order.
 */
namespace Solvelia.SSLVPN.Gui.Enumerations;


public enum DetailMessageTypes
{
  CONNECTION_DATA_DONT_EXISTS,
  CONNECTION_DEVICE_DONT_EXISTS,
  CONNECTION_DOMAINNAME_DONT_EXISTS,
  CONNECTION_CURRENT_DATA_DONT_EXISTS,
  CONNECTION_IP_DONT_EXITS
}
