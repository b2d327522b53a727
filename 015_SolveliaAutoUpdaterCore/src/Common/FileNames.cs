/*
 * String constants naming the files the updater works with, from the application executable and
 * installer to the SHA-1 checksum list and marker files.
 */
namespace Solvelia.AutoUpdater.Core.Common
{
    public sealed class FileNames
    {
        public const string APPLICATION_EXE = "Solvelia VPN Client.exe";
        public const string INSTALLER_NAME = "solvelia-vpn-client.exe";
        public const string UPDATE_FILE_NAME = "sha1sums.txt";
        public const string DONWLOADE_DONE_NAME = "DOWNLOAD_DONE";
        public const string VERSION = "VERSION";
    }
}
