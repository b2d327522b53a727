/*
 * Ends the migration flow. It builds settings from the current application settings with Migration
 * set to false, saves them through the settings handler, and then navigates to the home page.
 */
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Models.Settings;

namespace Solvelia.SSLVPN.Gui.Commands.Migration
{
    internal class MigrationFinalizeCommand : BaseCommandAsync
    {
        private readonly IAppSettingsHandler _appSettingsHandler;
        private readonly INavigator _navigator;
        private readonly ApplicationStore _applicationStore;

        public MigrationFinalizeCommand(IAppSettingsHandler appSettingsHandler, ApplicationStore applicationStore, INavigator homePageNavigator, Action<Exception> exception) : base(exception)
        {
            _applicationStore = applicationStore;
            _appSettingsHandler = appSettingsHandler;
            _navigator = homePageNavigator;
        }

        protected override async Task ExecuteAsync(object parameter)
        {
            // Only Migration is overridden; every other value comes from the store's current
            // settings through the AppSettings constructor.
            AppSettings settings = new AppSettings(_applicationStore.Settings)
            {
                Migration = false
            };
            await _appSettingsHandler.SetAppSettingsAsync(settings);
            // Navigation waits for the save, so a save that throws leaves the user where they are.
            _navigator.Navigate();
        }
    }
}
