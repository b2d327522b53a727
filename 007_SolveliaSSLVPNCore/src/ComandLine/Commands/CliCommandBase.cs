/*
 * Shared base for command-line commands, providing the administrator check and a way to end the
 * WPF application with an exit code.
 */
using System.Security.Principal;
using System.Windows;

namespace Solvelia.SSLVPN.Core.ComandLine.Commands;

public abstract class CliCommandBase
{
    private static WindowsIdentity? Identity => GetIdentity();

    /// <summary>
    /// Checks the owner SID of the current Windows token. Identity queries the token again on every
    /// access, and a failed query makes IsAdmin false.
    /// </summary>
    public static bool IsAdmin => Identity?.Owner != null && (Identity.Owner.IsWellKnown(WellKnownSidType.BuiltinAdministratorsSid) || Identity.Owner.IsWellKnown(WellKnownSidType.LocalSystemSid));

    private static WindowsIdentity? GetIdentity()
    {
        try
        {
            return WindowsIdentity.GetCurrent();
        }
        catch
        {
            return null;
        }
    }

    protected static void CloseApplication(int code)
    {
        Application.Current.Shutdown(code);
    }
}
