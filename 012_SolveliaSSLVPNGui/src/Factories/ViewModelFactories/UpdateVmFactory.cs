/*
 * Builds the view model for the update-available dialog.
 */
using Microsoft.Extensions.DependencyInjection;

using Solvelia.SSLVPN.Gui.Factories.CommandFactories;
using Solvelia.SSLVPN.Gui.Pages.Updates;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories
{
    internal static class UpdateVmFactory
    {
        public static UpdateAvaliableControlVm CreateUpdateAvaliableVm(IServiceProvider serviceProvider)
        {
            // Each call gets a fresh execute-update command and close-dialog command from
            // UpdateCommandFactory, then pairs them with the ApplicationStore from the container.
            return new UpdateAvaliableControlVm(serviceProvider.GetRequiredService<ApplicationStore>(),
            UpdateCommandFactory.CreateExecuteUpdateCommand(serviceProvider),
            UpdateCommandFactory.CreateCloseUpdateDialogCommand(serviceProvider));
        }
    }
}
