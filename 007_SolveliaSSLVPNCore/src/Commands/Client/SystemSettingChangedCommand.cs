/*
 * Applies system settings pushed over the pipe. The payload is deserialized to SystemSettings, a
 * null result throws, and the object is handed to the settings handler's SetSystemSettings.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using Solvelia.SSLVPN.Models.Settings;

namespace Solvelia.SSLVPN.Core.Commands.Client;

internal class SystemSettingChangedCommand : PipeCommandBase, IPipeCommand
{
    private readonly IAppSettingsHandler _appSettingsHandler;

    public SystemSettingChangedCommand(IAppSettingsHandler appSettingsHandler)
    {
        _appSettingsHandler = appSettingsHandler;
    }

    protected override Task ExecuteAsync(PipeCommand pipeCommand)
    {
        var systemSettings = ReceiveHandler.Handle<SystemSettings>(((PipeCommand.Payload<object>)pipeCommand.DataObject).Data);
        ArgumentNullException.ThrowIfNull(systemSettings, "systemSettings");

        // Runs synchronously; the returned task is already complete.
        _appSettingsHandler.SetSystemSettings(systemSettings);
        return Task.CompletedTask;
    }
}
