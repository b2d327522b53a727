/*
 * Folder name constants for the install folder and the updater folder.
 */
namespace Solvelia.AutoUpdater.Core.Common
{
    public sealed class PathNames
    {
        public const string INSTALL_FOLDER_NAME = "Solvelia VPN Client";
        public const string UPDATER_FOLDER_NAME = "Updater";
    }
}
