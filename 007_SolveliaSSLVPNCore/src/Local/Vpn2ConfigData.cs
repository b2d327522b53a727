using Solvelia.SSLVPN.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Solvelia.SSLVPN.Core.Local
{
    public static class Vpn2ConfigData
    {
        /// <summary>
        /// Reads out if the old client config directory exists.
        /// </summary>
        /// <returns>Returns true, if the old client's config directory exits. Returns false, if not.</returns>
        public static bool CheckOldClientConfigDir()
        {
            try
            {
                string Vpn2Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Solvelia SSL VPN"); // AppData\Roaming\Solvelia SSL VPN
                return Directory.Exists(Vpn2Folder);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads all Configurations from the old VPN client.
        /// </summary>
        /// <returns>A list of a model, containing information over the old configurations.</returns>
        public static List<ExistingVpnConnection>? GetAllConfigurations()
        {
            try
            {
                // Each subfolder of config whose files include a .ovpn counts as one old
                // connection. Empty folders and folders without a .ovpn are skipped.
                StringBuilder ConfigFolder = new StringBuilder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Solvelia SSL VPN\config"));
                var connectionslist = new List<ExistingVpnConnection>();
                foreach (var folder in Directory.GetDirectories(ConfigFolder.ToString()))
                {
                    var folderInfo = new DirectoryInfo(folder);
                    // The assumed config path is "<folder>\<folder name>.ovpn", which may differ
                    // from the .ovpn actually found.
                    var path = Path.Combine(folder, folderInfo.Name + ".ovpn");
                    var importedFlagFile = folder + @"\ImportedFlagFile.txt";
                    var certFiles = Directory.GetFiles(folder);
                    if (certFiles.Length != 0)
                    {
                        // is Connection?
                        if (!certFiles.Where(f => f.EndsWith(".ovpn")).Any())
                        {
                            continue;
                        }

                        var connectionInfo = new ExistingVpnConnection(folderInfo.Name, folderInfo.FullName, path, false, File.Exists(importedFlagFile));
                        connectionslist.Add(connectionInfo);
                    }
                }
                return connectionslist;
            }
            catch
            {
                // Any error, including a missing config folder, gives null instead of an empty
                // list.
                return null;
            }
        }
    }
}
