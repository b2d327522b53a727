/*
 * Two internal constants; ConnectCredentials is zero and the enum's default value.
 */
namespace Solvelia.SSLVPN.Gui.Enumerations;

internal enum EditModalType
{
  ConnectCredentials,
  EditCredentials
}
