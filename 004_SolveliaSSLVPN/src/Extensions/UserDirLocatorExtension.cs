/*
 * Builds a profile path under Users on the drive that holds the Windows folder.
 */
using System;

namespace Solvelia.SSLVPN.Extensions
{
    public static class UserDirLocatorExtension
    {
        public static string UserWorkingDir(string clientName)
        {
            string windir = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            // Example: a Windows folder of C:\Windows gives drive letter "C", which DriveInfo
            // prints as "C:\", so clientName "client1" yields "C:\Users\client1".
            System.IO.DriveInfo drive = new(windir[..windir.IndexOf(System.IO.Path.VolumeSeparatorChar)]);

            System.Text.StringBuilder nameBuilder = new();
            _ = nameBuilder.Append(drive);
            _ = nameBuilder.Append($"Users\\{clientName}");
            return nameBuilder.ToString();
        }
    }
}
