using Microsoft.Extensions.DependencyInjection;

using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.MigrationContextWrappers;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories;
using Solvelia.SSLVPN.Gui.Pages.Migration.Steps;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrapperFactories;

/// <summary>
/// Factory class for creating context wrappers for various steps in the migration process.
/// </summary>
static class MigrationContextWrapperFactory
{
    /// <summary>
    /// Creates a new instance of the <see cref="MigrationFinalStepCommandContextWrapper"/> class.
    /// </summary>
    /// <param name="serviceProvider">The service provider for resolving dependencies.</param>
    /// <returns>A new instance of the <see cref="MigrationFinalStepCommandContextWrapper"/> class.</returns>
    public static MigrationFinalStepCommandContextWrapper CreateMigrationFinalStepCommandContextWrapper(IServiceProvider serviceProvider)
    {
        // Two of the four commands navigate between wizard steps, the import step and the admin
        // import step, while the other two uninstall and finalize.
        return new MigrationFinalStepCommandContextWrapper(
            MigrationCommandFactory.CreateMigrationUninstallCommand(serviceProvider),
            MigrationCommandFactory.CreateMigrationImportStepNavigateCommand(serviceProvider),
            MigrationCommandFactory.CreateMigrationFinalizeCommand(serviceProvider),
            MigrationCommandFactory.CreateMigrationImportAdminStepNavigateCommand(serviceProvider)
        );
    }
    
    /// <summary>
    /// Creates a new instance of the <see cref="MigrationImportCommandContextWrapper"/> class.
    /// </summary>
    /// <param name="serviceProvider">The service provider for resolving dependencies.</param>
    /// <returns>A new instance of the <see cref="MigrationImportCommandContextWrapper"/> class.</returns>
    public static MigrationImportCommandContextWrapper CreateMigrationImportCommandContextWrapper(IServiceProvider serviceProvider)
    {
        // This and the admin variant produce the same wrapper type with the same navigation
        // commands; only the first command, the import action, differs.
        return new MigrationImportCommandContextWrapper(
            MigrationCommandFactory.CreateMigrationImportCommand(serviceProvider),
            MigrationCommandFactory.CreateMigrationWelcomeStepNavigateCommand(serviceProvider),
            MigrationCommandFactory.CreateMigrationFinalStepNavigateCommand(serviceProvider)
        );
    }

    /// <summary>
    /// Creates a new instance of the <see cref="MigrationImportCommandContextWrapper"/> class.
    /// </summary>
    /// <param name="serviceProvider">The service provider for resolving dependencies.</param>
    /// <returns>A new instance of the <see cref="MigrationImportCommandContextWrapper"/> class.</returns>
    public static MigrationImportCommandContextWrapper CreateMigrationImportAdminCommandContextWrapper(IServiceProvider serviceProvider)
    {
        // The admin variant swaps in the admin import command and keeps the welcome and final
        // navigation, so both import steps go back and forward to the same places.
        return new MigrationImportCommandContextWrapper(
            MigrationCommandFactory.CreateMigrationImportAdminCommand(serviceProvider),
            MigrationCommandFactory.CreateMigrationWelcomeStepNavigateCommand(serviceProvider),
            MigrationCommandFactory.CreateMigrationFinalStepNavigateCommand(serviceProvider)
        );
    }

    /// <summary>
    /// Creates a new instance of the <see cref="MigrationStateContextWrapper"/> class.
    /// </summary>
    /// <param name="serviceProvider">The service provider for resolving dependencies.</param>
    /// <returns>A new instance of the <see cref="MigrationStateContextWrapper"/> class.</returns>
    public static MigrationStateContextWrapper CreateMigrationStateContextWrapper(IServiceProvider serviceProvider)
    {
        // The error navigator targets the migration import step view model, so errors raised in
        // other steps still open against that view model.
        return new MigrationStateContextWrapper(
            serviceProvider.GetRequiredService<MigrationStepsControlState>(),
            NavigatorFactory.CreateOpenMigrationErrorModalNavigator<MigrationImportStepControlVm, MigrationStepsControlState>(serviceProvider)
        );
    }
}
