using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Pages.Cloud;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Commands;

/// <summary>
/// Applies the enrollment token typed into the dialog and closes it; an existing enrollment is
/// overridden. The cloud page reports the result of the enrollment.
/// </summary>
internal class ApplyEnrollmentCommand : BaseCommandAsync
{
    private readonly IAppFunctionsHandler _appFunctionsHandler;
    private readonly CloudPageState _cloudPageState;
    private readonly EnrollmentDialogModalVm _enrollmentDialogModalVm;

    public ApplyEnrollmentCommand(IAppFunctionsHandler appFunctionsHandler, CloudPageState cloudPageState, EnrollmentDialogModalVm enrollmentDialogModalVm, Action<Exception> exception)
        : base(exception)
    {
        _appFunctionsHandler = appFunctionsHandler;
        _cloudPageState = cloudPageState;
        _enrollmentDialogModalVm = enrollmentDialogModalVm;
    }

    protected override async Task ExecuteAsync(object? parameter)
    {
        if (string.IsNullOrWhiteSpace(_enrollmentDialogModalVm.EnrollmentToken))
        {
            return;
        }

        // The dialog shows the warning style exactly when an enrollment exists.
        var force = _enrollmentDialogModalVm.ErrorTypeContent == ErrorTypes.ERROR_WARNING;
        var token = _enrollmentDialogModalVm.EnrollmentToken.Trim();

        _cloudPageState.CloseModal();
        await _appFunctionsHandler.ApplyEnrollmentTokenAsync(token, force);
    }
}
