/*
 * Supplies delegates for the migration wizard. Four of them take the migration steps control state
 * and an exception and build the import, admin import, finalize and uninstall commands. The other
 * four are parameterless and build navigate commands that move the wizard to its welcome, import,
 * admin import or final step through a migration step navigator. Every delegate fetches its
 * services or navigators from the service provider only when it runs, so nothing is captured at
 * factory time beyond the provider itself.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Commands;
using Solvelia.SSLVPN.Gui.Commands.Migration;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Gui.Pages.Migration.Steps;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;
using System;

namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories;

internal static class MigrationCommandFactory
{
    /// <summary>
    /// The import and admin import delegates share identical dependencies: the connection store,
    /// the connection handler, the logger factory and the passed step state, in that order. They
    /// differ only in the command type.
    /// </summary>
    public static CreateCommand<MigrationStepsControlState> CreateMigrationImportCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<MigrationStepsControlState>((migrationStepsControlState, exception)
            => new MigrationImportCommand(
                serviceProvider.GetRequiredService<IConnectionStore>(),
                serviceProvider.GetRequiredService<IConnectionHandler>(),
                serviceProvider.GetRequiredService<ILoggerFactory>(),
                migrationStepsControlState,
                exception));
    }

    public static CreateCommand<MigrationStepsControlState> CreateMigrationImportAdminCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<MigrationStepsControlState>((migrationStepsControlState, exception)
                => new MigrationImportAdminCommand(
                serviceProvider.GetRequiredService<IConnectionStore>(),
                serviceProvider.GetRequiredService<IConnectionHandler>(),
                serviceProvider.GetRequiredService<ILoggerFactory>(),
                migrationStepsControlState,
                exception));
    }

    /// <summary>
    /// Finalize does not use the step state. Its command instead gets the app settings handler, the
    /// application store and a navigator targeting the home page in the main layout.
    /// </summary>
    public static CreateCommand<MigrationStepsControlState> CreateMigrationFinalizeCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<MigrationStepsControlState>((migrationStepsControlState, exception)
            => new MigrationFinalizeCommand(
                serviceProvider.GetRequiredService<IAppSettingsHandler>(),
                serviceProvider.GetRequiredService<ApplicationStore>(),
                NavigatorFactory.CreateMainLayoutNavigator<HomePageVm>(serviceProvider),
                exception));
    }

    /// <summary>
    /// Only the local version checker and the exception reach the uninstall command.
    /// </summary>
    public static CreateCommand<MigrationStepsControlState> CreateMigrationUninstallCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<MigrationStepsControlState>((migrationStepsControlState, exception)
            => new MigrationUninstallCommand(
                serviceProvider.GetRequiredService<ILocalVersionChecker>(),
                exception));
    }

    /// <summary>
    /// The four navigation delegates differ only in the step view model type given to the migration
    /// step navigator.
    /// </summary>
    public static CreateCommand CreateMigrationWelcomeStepNavigateCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand(() => new NavigateCommand(
            NavigatorFactory.CreateMigrationStepNavigator<MigrationWelcomeStepControlVm>(serviceProvider)));
    }

    public static CreateCommand CreateMigrationImportStepNavigateCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand(() => new NavigateCommand(
            NavigatorFactory.CreateMigrationStepNavigator<MigrationImportStepControlVm>(serviceProvider)));
    }

    public static CreateCommand CreateMigrationImportAdminStepNavigateCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand(() => new NavigateCommand(
            NavigatorFactory.CreateMigrationStepNavigator<MigrationImportAdminStepControlVm>(serviceProvider)));
    }

    public static CreateCommand CreateMigrationFinalStepNavigateCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand(() => new NavigateCommand(
            NavigatorFactory.CreateMigrationStepNavigator<MigrationFinalStepControlVm>(serviceProvider)));
    }
}
