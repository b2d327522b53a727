using System.Windows.Input;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Layouts;

/// <summary>
/// Header of the migration layout; its close button ends the migration (or, portable, the first
/// start).
/// </summary>
internal class MigrationHeaderControlVm : VmBase
{
    private readonly MigrationStepsControlState _migrationStepsControlState;

    public ICommand CloseCommand { get; }

    public MigrationHeaderControlVm(MigrationStepsControlState migrationStepsControlState, CreateCommand<MigrationStepsControlState> createCloseCommand)
    {
        _migrationStepsControlState = migrationStepsControlState;
        CloseCommand = createCloseCommand(migrationStepsControlState, ExceptionCallback);
    }

    private async void ExceptionCallback(Exception ex)
    {
        await _migrationStepsControlState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);
    }
}
