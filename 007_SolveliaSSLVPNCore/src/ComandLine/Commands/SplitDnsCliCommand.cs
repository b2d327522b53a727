/*
 * Sets the SplitDns system setting from a command-line value, for administrators only. Execute
 * stores the options, subscribes to SystemSettingsChanged and returns at once. Parsing, saving and
 * closing happen in the handler when the event fires.
 */
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Core.Utilities;
using System.Text;

namespace Solvelia.SSLVPN.Core.ComandLine.Commands;
internal class SplitDnsCliCommand(IAppSettingsHandler appSettingsHandler, ILoggerFactory loggerFactory) : CliCommandBase, ICliCommand
{
    private readonly IAppSettingsHandler _appSettingsHandler = appSettingsHandler;
    private readonly ILogger _logger = loggerFactory.CreateLogger<SplitDnsCliCommand>();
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
        // Removing the handler first keeps it from running again on a later settings change.
        _appSettingsHandler.SystemSettingsChanged -= SystemSettingsChanged;

        var valueString = Encoding.UTF8.GetString(_cliOption?.Value0 ?? []);
        bool value;
        // Matching is exact and case-sensitive. For example, 'False' gives false, while 'false' or
        // an absent value, decoded as an empty string, is logged and exits with the argument code.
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
            _logger.LogInformation("Unexpected value '{valueString}' for SplitDns. Expected: 'True' or 'False'", valueString);
            CloseApplication((int)ExitCodes.Argument);
            return;
        }

        _appSettingsHandler.SystemSettings.SplitDns = value;

        await _appSettingsHandler.SetSystemSettingsAsync(_appSettingsHandler.SystemSettings);

        _logger.LogInformation("Set SplitDns to '{valueString}'", valueString);

        CloseApplication((int)ExitCodes.Success);
    }
}
