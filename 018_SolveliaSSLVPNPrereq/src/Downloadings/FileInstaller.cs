/*
 * Runs a downloaded installer as a hidden child process, waits for it to finish and maps its exit
 * code to success or failure. Install wraps the work so that an exception from starting the
 * process becomes false instead of escaping.
 */
using System;
using System.Diagnostics;
using Solvelia.SSLVPN.Prereq.Common;

namespace Solvelia.SSLVPN.Prereq.Downloadings
{
    public class FileInstaller
    {
        /// <summary>
        /// Runs the downloaded runtime installer silently and waits; exit code 0, 1638 (already
        /// installed) and 3010 (reboot required) count as success.
        /// </summary>
        private static bool InstallFile(string tempPath)
        {
            ProcessStartInfo process = new ProcessStartInfo();
            process.FileName = tempPath;
            // The installer is run silently without rebooting, so a reboot need comes back as exit
            // code 3010 rather than being carried out.
            process.Arguments = "/install /quiet /norestart";
            // Starting the file directly, without the shell, is what lets CreateNoWindow take
            // effect.
            process.UseShellExecute = false;
            process.CreateNoWindow = true;

            using (Process proc = Process.Start(process))
            {
                // This blocks with no timeout until the installer ends.
                proc.WaitForExit();
                if (proc.ExitCode != 0 && proc.ExitCode != 1638 && proc.ExitCode != 3010)
                {
                    SPLogger.LogError($"Installer exited with code {proc.ExitCode}");
                    return false;
                }
            }

            SPLogger.LogInfo($"'{tempPath}' installed successfully");            
            return true;
        }

        public static bool Install(string tempPath)
        {
            try
            {
                SPLogger.LogInfo($"Installing file from '{tempPath}'");
                return InstallFile(tempPath);
            }
            catch(Exception ex)
            {
                SPLogger.LogException(ex);
                return false;
            }
        }
    }
}
