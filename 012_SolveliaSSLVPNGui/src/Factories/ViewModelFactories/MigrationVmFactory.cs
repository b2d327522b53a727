using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrapperFactories;
using Solvelia.SSLVPN.Gui.Layouts;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Gui.Pages.Migration;
using Solvelia.SSLVPN.Gui.Pages.Migration.Steps;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories;

/// <summary>
/// A static factory class for creating instances of various view models related to migration and portable migration.
/// </summary>
static class MigrationVmFactory
{
    /// <summary>
    /// Creates an instance of <see cref="MigrationHeaderControlVm"/> with the required services for handling migration steps and finalization.
    /// </summary>
    /// <param name="serviceProvider">The <see cref="IServiceProvider"/> used to resolve required services.</param>
    /// <returns>An instance of <see cref="MigrationHeaderControlVm"/> configured for migration tasks.</returns>
    public static MigrationHeaderControlVm CreateMigrationHeaderControlVm(IServiceProvider serviceProvider)
    {
        // The header takes the shared MigrationStepsControlState from the container, so it sees
        // the same step progress as the page and the step controls, provided that state is
        // registered once for the container. Its second command is the finalize command, which is
        // the only thing that tells it apart from the portable variant below.
        return new(
            serviceProvider.GetRequiredService<MigrationStepsControlState>(),
            MigrationCommandFactory.CreateMigrationFinalizeCommand(serviceProvider));
    }

    /// <summary>
    /// Creates an instance of <see cref="MigrationHeaderControlVm"/> with the required services for handling portable migration steps.
    /// </summary>
    /// <param name="serviceProvider">The <see cref="IServiceProvider"/> used to resolve required services.</param>
    /// <returns>An instance of <see cref="MigrationHeaderControlVm"/> configured for portable migration tasks.</returns>
    public static MigrationHeaderControlVm CreatePortableMigrationHeaderControlVm(IServiceProvider serviceProvider)
    {
        // Same state as the regular header, but the close action is the portable header command,
        // so the portable flow reuses the header view model without the migration finalize
        // command.
        return new(
            serviceProvider.GetRequiredService<MigrationStepsControlState>(),
            PortableCommandFactory.CreatePortableMigrationHeaderXCommand(serviceProvider));
    }

    /// <summary>
    /// Creates an instance of <see cref="MigrationPageVm"/> with the required services for managing the migration page.
    /// </summary>
    /// <param name="serviceProvider">The <see cref="IServiceProvider"/> used to resolve required services.</param>
    /// <returns>An instance of <see cref="MigrationPageVm"/> configured for the migration page.</returns>
    public static MigrationPageVm CreateMigrationPageVm(IServiceProvider serviceProvider)
    {
        // The page navigator is created with MigrationWelcomeStepControlVm as its type argument,
        // so the wizard always opens on the welcome step. Changing that argument changes the first
        // step shown.
        return new(
            serviceProvider.GetRequiredService<MigrationStepsControlState>(),
            NavigatorFactory.CreateMigrationStepNavigator<MigrationWelcomeStepControlVm>(serviceProvider));
    }

    /// <summary>
    /// Creates an instance of <see cref="MigrationWelcomeStepControlVm"/> for the welcome step in the migration process.
    /// </summary>
    /// <param name="serviceProvider">The <see cref="IServiceProvider"/> used to resolve required services.</param>
    /// <returns>An instance of <see cref="MigrationWelcomeStepControlVm"/> configured for the welcome step in migration.</returns>
    public static MigrationWelcomeStepControlVm CreateMigrationWelcomeStepControlVm(IServiceProvider serviceProvider)
    {
        // The error modal navigator is typed to HomePageVm and MigrationStepsControlState, so
        // errors raised here go through the home page. The two navigate commands let the welcome
        // step pick between the regular import step and the admin import step.
        return new(
            serviceProvider.GetRequiredService<MigrationStepsControlState>(),
            NavigatorFactory.CreateOpenErrorModalNavigator<HomePageVm, MigrationStepsControlState>(serviceProvider),
            MigrationCommandFactory.CreateMigrationFinalizeCommand(serviceProvider),
            MigrationCommandFactory.CreateMigrationImportStepNavigateCommand(serviceProvider),
            MigrationCommandFactory.CreateMigrationImportAdminStepNavigateCommand(serviceProvider));
    }

    /// <summary>
    /// Creates an instance of <see cref="MigrationImportStepControlVm"/> for the import step in the migration process.
    /// </summary>
    /// <param name="serviceProvider">The <see cref="IServiceProvider"/> used to resolve required services.</param>
    /// <returns>An instance of <see cref="MigrationImportStepControlVm"/> configured for import tasks in migration.</returns>
    public static MigrationImportStepControlVm CreateMigrationImportStepControlVm(IServiceProvider serviceProvider)
    {
        // The item factory is passed as a lambda that captures serviceProvider, so each item is
        // built when the step asks for it, and each item resolves its own connection store at that
        // point.
        return new(
            serviceProvider.GetRequiredService<Core.Stores.IConnectionStore>(),
            serviceProvider.GetRequiredService<Core.IAsyncPipeHandler>(),
            MigrationContextWrapperFactory.CreateMigrationStateContextWrapper(serviceProvider),
            existingVpnConnection => CreateMigrationImportStepItemControlVm(serviceProvider, existingVpnConnection),
            MigrationContextWrapperFactory.CreateMigrationImportCommandContextWrapper(serviceProvider));
    }

    /// <summary>
    /// Creates an instance of <see cref="MigrationImportAdminStepControlVm"/> for the administrative import step in the migration process.
    /// </summary>
    /// <param name="serviceProvider">The <see cref="IServiceProvider"/> used to resolve required services.</param>
    /// <returns>An instance of <see cref="MigrationImportAdminStepControlVm"/> configured for administrative import tasks in migration.</returns>
    public static MigrationImportAdminStepControlVm CreateMigrationImportAdminStepControlVm(IServiceProvider serviceProvider)
    {
        // Unlike the regular import step, the item lambda takes the step view model as a second
        // argument. That lets each admin item hold a reference to the step that created it.
        return new(
            serviceProvider.GetRequiredService<Core.Stores.IConnectionStore>(),
            serviceProvider.GetRequiredService<Core.IAsyncPipeHandler>(),
            MigrationContextWrapperFactory.CreateMigrationStateContextWrapper(serviceProvider),
            (existingVpnConnection, migrationImportAdminStepControlVm) => CreateMigrationImportAdminStepItemControlVm(serviceProvider, existingVpnConnection, migrationImportAdminStepControlVm),
            MigrationContextWrapperFactory.CreateMigrationImportAdminCommandContextWrapper(serviceProvider));
    }

    /// <summary>
    /// Creates an instance of <see cref="MigrationFinalStepControlVm"/> for the final step in the migration process.
    /// </summary>
    /// <param name="serviceProvider">The <see cref="IServiceProvider"/> used to resolve required services.</param>
    /// <returns>An instance of <see cref="MigrationFinalStepControlVm"/> configured for the final migration step.</returns>
    public static MigrationFinalStepControlVm CreateMigrationFinaltStepControlVm(IServiceProvider serviceProvider)
    {
        // Each call builds a new state context wrapper from the factory, the same way the import
        // steps do.
        return new(
            serviceProvider.GetRequiredService<Core.ILocalVersionChecker>(),
            MigrationContextWrapperFactory.CreateMigrationStateContextWrapper(serviceProvider),
            MigrationContextWrapperFactory.CreateMigrationFinalStepCommandContextWrapper(serviceProvider));
    }

    /// <summary>
    /// Creates an instance of <see cref="MigrationImportStepItemControlVm"/> for a specific existing VPN connection item in the migration import step.
    /// </summary>
    /// <param name="serviceProvider">The <see cref="IServiceProvider"/> used to resolve required services.</param>
    /// <param name="existingVpnConnection">The existing VPN connection to be represented in the item control.</param>
    /// <returns>An instance of <see cref="MigrationImportStepItemControlVm"/> configured for the specified VPN connection.</returns>
    public static MigrationImportStepItemControlVm CreateMigrationImportStepItemControlVm(IServiceProvider serviceProvider, Models.ExistingVpnConnection existingVpnConnection)
    {
        // Every call builds a new item around the given connection. The connection store is
        // resolved from the container each time rather than passed in by the caller.
        return new(
            serviceProvider.GetRequiredService<Core.Stores.IConnectionStore>(),
            existingVpnConnection);
    }

    /// <summary>
    /// Creates an instance of <see cref="MigrationImportAdminStepItemControlVm"/> for a specific existing VPN connection item in the administrative migration import step.
    /// </summary>
    /// <param name="serviceProvider">The <see cref="IServiceProvider"/> used to resolve required services.</param>
    /// <param name="existingVpnConnection">The existing VPN connection to be represented in the item control.</param>
    /// <param name="migrationImportAdminStepControlVm">The view model managing the administrative import step controls.</param>
    /// <returns>An instance of <see cref="MigrationImportAdminStepItemControlVm"/> configured for the specified VPN connection.</returns>
    public static MigrationImportAdminStepItemControlVm CreateMigrationImportAdminStepItemControlVm(IServiceProvider serviceProvider, Models.ExistingVpnConnection existingVpnConnection, MigrationImportAdminStepControlVm migrationImportAdminStepControlVm)
    {
        // The argument order differs from the method signature: the step view model comes before
        // the connection. Keep this order in step with the item constructor.
        return new(
            serviceProvider.GetRequiredService<Core.Stores.IConnectionStore>(),
            migrationImportAdminStepControlVm,
            existingVpnConnection);
    }
}
