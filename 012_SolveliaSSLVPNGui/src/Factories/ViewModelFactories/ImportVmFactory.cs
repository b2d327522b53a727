/*
 * Builds the import page view model from an import service wrapper, an error modal navigator typed
 * with ImportPageVm and ImportPageState, an import command and a file dialog command; only the
 * file dialog command is made without the provider.
 */
using System;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrapperFactories;
using Solvelia.SSLVPN.Gui.Pages.Import;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories;

internal static class ImportVmFactory
{
    public static ImportPageVm CreateImportPageVm(IServiceProvider serviceProvider)
    {
        return new ImportPageVm(
            ImportPageContextWrapperFactory.CreateImportServiceContextWrapper(serviceProvider),
            NavigatorFactory.CreateOpenErrorModalNavigator<ImportPageVm, ImportPageState>(serviceProvider),
            ImportCommandFactory.CreateImportCommand(serviceProvider),
            FileCommandFactory.CreateOpenFileDialogCommand()
        );
    }
}
