/*
 * Collects the import command and the two navigation commands for the migration import step.
 */
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.MigrationContextWrappers
{
    internal class MigrationImportCommandContextWrapper
    {
        public CreateCommand<MigrationStepsControlState> MigrationImportCommand;

        public CreateCommand NavigateWelcomeStepCommand;

        public CreateCommand NavigateFinalStepCommand;

        /// <summary>
        /// Both navigation parameters have type CreateCommand, so passing them in the wrong order
        /// compiles but swaps the back and forward targets.
        /// </summary>
        public MigrationImportCommandContextWrapper(CreateCommand<MigrationStepsControlState> migrationImportCommand, CreateCommand navigateMigrationWelcomeStepCommand,
            CreateCommand navigateMigrationFinalStepCommand)
        {
            MigrationImportCommand = migrationImportCommand;
            NavigateWelcomeStepCommand = navigateMigrationWelcomeStepCommand;
            NavigateFinalStepCommand = navigateMigrationFinalStepCommand;
        }
    }
}
