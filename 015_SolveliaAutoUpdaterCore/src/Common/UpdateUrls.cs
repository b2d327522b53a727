/*
 * Base addresses for fetching updates and for the changelog page, kept as constants.
 */
namespace Solvelia.AutoUpdater.Core.Common
{
    public sealed class UpdateUrls
    {
        public const string UPDATE_URL = "https://update-001.vpn.example/";
        public const string CHANGE_LOG_URL = "https://wiki.example/";
    }
}
