/*
 * Backs the first step of the migration wizard, which offers to skip migration or to go on to the
 * import. Skip runs the finalize command on the shared MigrationStepsControlState. Next leads to
 * the admin import step when IsAdmin is true, and to the normal import step otherwise. Command
 * failures are written to the state as warnings before the error modal opens.
 */
using System;
using System.Windows.Input;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.MigrationContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Pages.Migration.Steps;
internal class MigrationWelcomeStepControlVm : VmBase
{
    private readonly MigrationStepsControlState _migrationStepsControlState;
    private readonly INavigator _openModalNavigator;

    public ICommand SkipCommand { get; }
    public ICommand NextCommand { get; }

    public MigrationWelcomeStepControlVm(MigrationStepsControlState migrationStepsControlState, INavigator openModalNavigator, CreateCommand<MigrationStepsControlState> migrationFinalizeCommand, CreateCommand navigateMigrationImportStepCommand, CreateCommand navigateMigrationImportAdminStepCommand)
    {
        _migrationStepsControlState = migrationStepsControlState;
        _openModalNavigator = openModalNavigator;

        SkipCommand = migrationFinalizeCommand.Invoke(migrationStepsControlState, ExceptionCallback);

        if (IsAdmin)
        {
            NextCommand = navigateMigrationImportAdminStepCommand();
        }
        else
        {
            NextCommand = navigateMigrationImportStepCommand();
        }
    }

    private async void ExceptionCallback(Exception exception)
    {
        await _migrationStepsControlState.SetErrorAsync(ErrorTypes.ERROR_WARNING, ErrorCode.INTERNAL_ERROR.GetErrorString(exception.Message));
        _openModalNavigator.Navigate();
    }

    public override void Dispose()
    {
        // Disposes the state that was passed in, so any other holder of the same instance sees it
        // as disposed once this step goes away.
        _migrationStepsControlState?.Dispose();
        base.Dispose();
    }
}
