/*
 * Finds an installed older Solvelia SSL VPN client through the registry uninstall entries and
 * sends a pipe command to remove it. Uninstall status is passed on to subscribers through three
 * events.
 */
using Microsoft.Win32;
using Solvelia.SSLVPN.Enumerations;
using System;

namespace Solvelia.SSLVPN.Core.Local
{
    internal class LocalVersionChecker : ILocalVersionChecker
    {
        public event Action? UninstallationCompletedEvent;
        public event Action<OldClientUninstallMessageType, string>? UninstallationProgressEvent;
        public event Action? UninstallationFailedEvent;

        private readonly IAsyncPipeHandler? _asyncPipe;

        public LocalVersionChecker(IAsyncPipeHandler asyncPipe)
        {
            _asyncPipe = asyncPipe;
        }

        /// <summary>
        /// Completed and Failed raise their events without the message. Every other type is
        /// reported as progress with msg and uninstallMessageType, which is the enum default when
        /// omitted.
        /// </summary>
        public void SetUninstallerStatus(UninstallationType uninstallationType, string msg, OldClientUninstallMessageType uninstallMessageType = default)
        {
            switch (uninstallationType)
            {
                case UninstallationType.Completed:
                    UninstallationCompletedEvent?.Invoke();
                    break;

                case UninstallationType.Failed:
                    UninstallationFailedEvent?.Invoke();
                    break;

                default:
                    UninstallationProgressEvent?.Invoke(uninstallMessageType, msg);
                    break;
            }
        }

        /// <summary>
        /// Stops at the first subkey whose DisplayName equals "Solvelia SSL VPN" exactly
        /// (case-sensitive). Returns true only if that entry also has an UninstallString, passed
        /// out as an object. Otherwise it returns false without checking later entries.
        /// </summary>
        public bool IsOldClientInstalled(out object? uninstallValue)
        {
            uninstallValue = null;
            using (RegistryKey root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (RegistryKey? localKey = root.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall"))
            {
                // A missing uninstall key counts as no old client.
                if (localKey == null)
                {
                    return false;
                }

                var subKeys = localKey.GetSubKeyNames();

                foreach (var subKey in subKeys)
                {
                    using (RegistryKey? key = localKey.OpenSubKey(subKey))
                    {
                        if (key == null)
                        {
                            continue;
                        }

                        if (key.GetValue("DisplayName") is string val && val.Equals("Solvelia SSL VPN"))
                        {
                            uninstallValue = key.GetValue("UninstallString");
                            return (uninstallValue != null);
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Does nothing when no pipe handler is set; the command carries an empty string payload.
        /// </summary>
        public void OldClientRemoval() => _asyncPipe?.SendPipeCommand(SSLVPN.Commands.CommandTypes.CMD_UNINSTALL_OLD_CLIENT, SSLVPN.Commands.PayloadTypes.STRING, string.Empty);
    }
}
