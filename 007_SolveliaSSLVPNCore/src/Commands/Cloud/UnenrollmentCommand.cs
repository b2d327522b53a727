/*
 * Reads cloud connection arguments from a pipe command's payload and applies an unenrollment with
 * them through the app functions handler. A null result throws.
 */
namespace Solvelia.SSLVPN.Core.Commands.Cloud;

using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.EventArguments;

internal class UnenrollmentCommand(IAppFunctionsHandler _appFunctionsHandler) : PipeCommandBase
{
    protected override Task ExecuteAsync(PipeCommand pipeCommand)
    {
        var cloudStatusArgs = Solvelia.SSLVPN.DataTransfere.Utilities.ReceiveHandler.Handle<CloudConnectionArgs>(pipeCommand.DataObject.Data);

        ArgumentNullException.ThrowIfNull(cloudStatusArgs, nameof(cloudStatusArgs));

        _appFunctionsHandler.ApplyUnenrollment(cloudStatusArgs);

        return Task.CompletedTask;
    }
}
