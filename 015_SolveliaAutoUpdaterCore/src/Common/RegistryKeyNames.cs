/*
 * Holds the one registry key name the updater uses for the application.
 */
namespace Solvelia.AutoUpdater.Core.Common
{
    public sealed class RegistryKeyNames
    {
        public const string REGISTRY_APP_KEY = "Solvelia VPN Client";
    }
}
