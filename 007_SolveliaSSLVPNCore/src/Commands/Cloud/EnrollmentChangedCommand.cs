/*
 * Reads enrollment arguments from a pipe command's payload and hands them to the app functions
 * handler's SetEnrollment. A null result throws; otherwise a completed task is returned.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.EventArguments;

namespace Solvelia.SSLVPN.Core.Commands.Cloud;

internal class EnrollmentChangedCommand(IAppFunctionsHandler _appFunctionsHandler) : PipeCommandBase
{
    protected override Task ExecuteAsync(PipeCommand pipeCommand)
    {
        var enrollment = Solvelia.SSLVPN.DataTransfere.Utilities.ReceiveHandler.Handle<EnrollmentArgs>(pipeCommand.DataObject.Data);

        ArgumentNullException.ThrowIfNull(enrollment, nameof(EnrollmentArgs));

        _appFunctionsHandler.SetEnrollment(enrollment);

        return Task.CompletedTask;
    }
}
