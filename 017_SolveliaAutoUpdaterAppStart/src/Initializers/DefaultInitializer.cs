/*
 * Starts the interactive updater. It resolves its window, navigation, update and registry services
 * from the host once. It then initializes the registry, shows the main window, navigates, and
 * checks for updates.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Solvelia.AutoUpdater.Core.Registry;
using Solvelia.AutoUpdater.Core.Services;
using Solvelia.AutoUpdater.GUI.Navigations;
using Solvelia.AutoUpdater.GUI.Pages;

namespace Solvelia.AutoUpdater.AppStart.Initializers
{
    internal class DefaultInitializer : IInitializer
    {
        private readonly IMainWindow _mainWindow;
        private readonly INavigation _navigation;
        private readonly IUpdateService _updateService;
        private readonly IRegistryProvider _registryProvider;

        public DefaultInitializer(IHost host)
        {
            _mainWindow = host.Services.GetRequiredService<IMainWindow>();
            _navigation = host.Services.GetRequiredService<INavigation>();
            _updateService = host.Services.GetRequiredService<IUpdateService>();
            _registryProvider = host.Services.GetRequiredService<IRegistryProvider>();
        }

        /// <summary>
        /// async void, so App's call returns as soon as the update check first awaits, and the
        /// caller cannot wait for the check to finish.
        /// </summary>
        public async void Initialize()
        {
            _registryProvider.Initialize();

            _mainWindow.Show();
            _navigation.Navigate();

            await _updateService.CheckForUpdatesAsync();
        }

        public void Dispose()
        {

        }
    }
}
