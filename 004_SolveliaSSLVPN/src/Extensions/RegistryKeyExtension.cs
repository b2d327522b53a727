using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;

namespace Solvelia.SSLVPN.Extensions
{
    [SupportedOSPlatform("Windows")]
    internal static class RegistryKeyExtension
    {
        /// <summary>
        /// Stops inheritance on the key and gives full control to SYSTEM and the administrators
        /// and read access to users, for the key and all its subkeys.
        /// </summary>
        public static void SetSubKeyPermissions(this RegistryKey key)
        {
            var security = new RegistrySecurity();
            security.SetAccessRuleProtection(true, false);

            const InheritanceFlags inheritance = InheritanceFlags.ContainerInherit;
            security.AddAccessRule(new RegistryAccessRule(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
                RegistryRights.FullControl, inheritance, PropagationFlags.None, AccessControlType.Allow));
            security.AddAccessRule(new RegistryAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null),
                RegistryRights.FullControl, inheritance, PropagationFlags.None, AccessControlType.Allow));
            security.AddAccessRule(new RegistryAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                RegistryRights.ReadKey, inheritance, PropagationFlags.None, AccessControlType.Allow));

            key.SetAccessControl(security);
        }
    }
}
