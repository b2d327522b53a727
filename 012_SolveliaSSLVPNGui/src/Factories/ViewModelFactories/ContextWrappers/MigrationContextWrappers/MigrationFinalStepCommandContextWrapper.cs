/*
 * Collects the four command-creation values the final migration step needs. Two take a
 * MigrationStepsControlState type argument and two are non-generic navigation entries.
 */
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.MigrationContextWrappers
{
    internal class MigrationFinalStepCommandContextWrapper
    {
        public CreateCommand<MigrationStepsControlState> MigrationUninstallCommand;

        public CreateCommand<MigrationStepsControlState> MigrationFinalizeCommand;

        public CreateCommand NavigateMigrationImportStepCommand;

        public CreateCommand NavigateMigrationAdminImportStepCommand;

        /// <summary>
        /// The constructor's parameter order differs from the field order: the second parameter is
        /// the import-step navigation and the third is the finalize command. A caller that follows
        /// the field order would swap same-typed values without a compile error.
        /// </summary>
        public MigrationFinalStepCommandContextWrapper(CreateCommand<MigrationStepsControlState> migrationUninstallCommand, CreateCommand navigateMigrationImportStepCommand,
            CreateCommand<MigrationStepsControlState> migrationFinalizeCommand, CreateCommand navigateMigrationImportAdminStepCommand)
        {
            MigrationUninstallCommand = migrationUninstallCommand;
            MigrationFinalizeCommand = migrationFinalizeCommand;
            NavigateMigrationImportStepCommand = navigateMigrationImportStepCommand;
            NavigateMigrationAdminImportStepCommand = navigateMigrationImportAdminStepCommand;
        }
    }
}
