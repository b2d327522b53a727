/*
 * Forwards uninstaller status received over the pipe to the local version checker, tagged with the
 * uninstallation type fixed when this command was constructed. Two payload shapes are handled. One
 * is structured OldClientUninstallArgs carrying its own message type and extra info. The other is
 * a plain uninstaller path that is always reported as InformationCanceled.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.EventArguments;

namespace Solvelia.SSLVPN.Core.Commands.Client;

internal class UninstallerCommand : PipeCommandBase, IPipeCommand
{
    private readonly ILocalVersionChecker _localVersionChecker;
    private readonly UninstallationType _uninstallationType;

    public UninstallerCommand(ILocalVersionChecker localVersionChecker, UninstallationType uninstallationType)
    {
        _localVersionChecker = localVersionChecker;
        _uninstallationType = uninstallationType;
    }

    protected override Task ExecuteAsync(PipeCommand pipeCommand)
    {
        // The payload type decides the shape of Data, so it must be checked before Data is read.
        if (pipeCommand.Payloadtype == PayloadTypes.OLD_CLIENT_UNINSTALL_ARGS)
        {
            SetUninstallerStatusWithMessage(pipeCommand);
            return Task.CompletedTask;
        }

        string? uninstallerPath = ((PipeCommand.Payload<object>)pipeCommand.DataObject).Data.ToString();
        // A null or empty path becomes string.Empty, so SetUninstallerStatus never receives null
        // from this branch.
        if (string.IsNullOrEmpty(uninstallerPath))
        {
            uninstallerPath = string.Empty;
        }
        _localVersionChecker.SetUninstallerStatus(_uninstallationType, uninstallerPath, OldClientUninstallMessageType.InformationCanceled);
        return Task.CompletedTask;
    }

    private void SetUninstallerStatusWithMessage(PipeCommand pipeCommand)
    {
        var uninstallStatus = ReceiveHandler.Handle<OldClientUninstallArgs>(((PipeCommand.Payload<object>)pipeCommand.DataObject).Data);
        ArgumentNullException.ThrowIfNull(uninstallStatus, "OldClientUninstallArgs");
        _localVersionChecker.SetUninstallerStatus(_uninstallationType, uninstallStatus.AdditionalInfo, uninstallStatus.UninstallMessageType);
    }
}
