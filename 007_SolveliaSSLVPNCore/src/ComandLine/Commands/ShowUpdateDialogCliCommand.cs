/*
 * Sets the ShowUpdateDialog system setting from a command-line value, for administrators only.
 * Execute only records the options and subscribes to SystemSettingsChanged. The setting is parsed
 * and saved, and the application closed, when that event next fires.
 */
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Core.Utilities;
using System.Text;

namespace Solvelia.SSLVPN.Core.ComandLine.Commands;
internal class ShowUpdateDialogCliCommand(IAppSettingsHandler appSettingsHandler, ILoggerFactory loggerFactory) : CliCommandBase, ICliCommand
{
    private readonly IAppSettingsHandler _appSettingsHandler = appSettingsHandler;
    private readonly ILogger _logger = loggerFactory.CreateLogger<ShowUpdateDialogCliCommand>();
    private CliOptions? _cliOption;

    public bool CanExecute()
    {
        return IsAdmin;
    }
    public Task Execute(CliOptions cliOption)
    {
        _cliOption = cliOption;
        _appSettingsHandler.SystemSettingsChanged += SystemSettingsChanged;
        return Task.CompletedTask;
    }

    private async void SystemSettingsChanged()
    {
        // Detaching before any await makes the handler act only once per command.
        _appSettingsHandler.SystemSettingsChanged -= SystemSettingsChanged;

        var valueString = Encoding.UTF8.GetString(_cliOption?.Value0 ?? []);
        bool value;
        // The comparison is case-sensitive, so only 'True' or 'False' is accepted. Both 'true' and
        // a missing value, read as an empty string, exit with the argument code.
        if (valueString.Equals(bool.TrueString, StringComparison.Ordinal))
        {
            value = true;
        }
        else if (valueString.Equals(bool.FalseString, StringComparison.Ordinal))
        {
            value = false;
        }
        else
        {
            _logger.LogInformation("Unexpected value '{valueString}' for ShowUpdateDialog. Expected: 'True' or 'False'", valueString);
            CloseApplication((int)ExitCodes.Argument);
            return;
        }

        _appSettingsHandler.SystemSettings.ShowUpdateDialog = value;

        // The flag is set on the in-memory settings object, which is then saved as a whole.
        await _appSettingsHandler.SetSystemSettingsAsync(_appSettingsHandler.SystemSettings);

        _logger.LogInformation("Set ShowUpdateDialog to '{valueString}'", valueString);

        CloseApplication((int)ExitCodes.Success);
    }
}
