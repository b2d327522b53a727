/*
 * Sets the PreventDnsLeaks system setting from a command-line value, for administrators only.
 * Execute stores the options, subscribes to SystemSettingsChanged and returns at once. The real
 * work runs only when that event fires.
 */
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Core.Utilities;
using System.Text;

namespace Solvelia.SSLVPN.Core.ComandLine.Commands;
internal class PreventDnsLeaksCliCommand(IAppSettingsHandler appSettingsHandler, ILoggerFactory loggerFactory) : CliCommandBase, ICliCommand
{
    private readonly IAppSettingsHandler _appSettingsHandler = appSettingsHandler;
    private readonly ILogger _logger = loggerFactory.CreateLogger<PreventDnsLeaksCliCommand>();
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
        // Unsubscribing first means the change is applied once; otherwise any later raise of the
        // event would apply it and exit again.
        _appSettingsHandler.SystemSettingsChanged -= SystemSettingsChanged;

        var valueString = Encoding.UTF8.GetString(_cliOption?.Value0 ?? []);
        bool value;
        // Case is ignored, so 'true', 'TRUE' and 'True' all give true. A missing value becomes an
        // empty string and ends with the argument exit code.
        if (valueString.Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase))
        {
            value = true;
        }
        else if (valueString.Equals(bool.FalseString, StringComparison.OrdinalIgnoreCase))
        {
            value = false;
        }
        else
        {
            _logger.LogInformation("Unexpected value '{valueString}' for PreventDnsLeaks. Expected: 'True' or 'False'", valueString);
            CloseApplication((int)ExitCodes.Argument);
            return;
        }

        _appSettingsHandler.SystemSettings.PreventDnsLeaks = value;

        await _appSettingsHandler.SetSystemSettingsAsync(_appSettingsHandler.SystemSettings);

        _logger.LogInformation("Set PreventDnsLeaks to '{valueString}'", valueString);

        CloseApplication((int)ExitCodes.Success);
    }
}
