/*
 * Sets the system-wide AutoUpdate flag from a 'True'/'False' argument and then shuts the
 * application down. Execute only stores the options and subscribes. The real work runs in the
 * SystemSettingsChanged handler, so the value is written only after the settings handler raises
 * that event.
 */
using System.Text;

using Microsoft.Extensions.Logging;

namespace Solvelia.SSLVPN.Core.ComandLine.Commands;

internal class AutoUpdateCliCommand : CliCommandBase, ICliCommand
{
    private readonly IAppSettingsHandler _appSettingsHandler;
    private readonly ILogger _logger;
    private CliOptions? _cliOption;

    public AutoUpdateCliCommand(IAppSettingsHandler appSettingsHandler, ILoggerFactory loggerFactory)
    {
        _appSettingsHandler = appSettingsHandler;
        _logger = loggerFactory.CreateLogger<AutoUpdateCliCommand>();
    }

    /// <summary>
    /// Only an administrator or LocalSystem token may run this, as checked by
    /// CliCommandBase.IsAdmin.
    /// </summary>
    public bool CanExecute() => IsAdmin;

    public Task Execute(CliOptions cliOption)
    {
        _cliOption = cliOption;
        _appSettingsHandler.SystemSettingsChanged += SystemSettingsChanged;
        return Task.CompletedTask;
    }

    private async void SystemSettingsChanged()
    {
        // Unsubscribing first means the handler runs once even if the event fires again.
        _appSettingsHandler.SystemSettingsChanged -= SystemSettingsChanged;

        // parse value
        string? valueString = Encoding.UTF8.GetString(_cliOption?.Value0 ?? Array.Empty<byte>());
        bool autoUpdate;

        // The comparison ignores case, so 'true' and 'TRUE' are accepted. Anything else, including
        // an empty value, exits with code 1 without writing.
        if (valueString.Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase))
        {
            autoUpdate = true;
        }
        else if (valueString.Equals(bool.FalseString, StringComparison.OrdinalIgnoreCase))
        {
            autoUpdate = false;
        }
        else
        {
            _logger.LogInformation("Unexpected value '{valueString}' for AutoUpdate. Expected: 'True' or 'False'", valueString);
            CloseApplication(1);
            return;
        }

        // write auto_update value to app settings
        _appSettingsHandler.SystemSettings.AutoUpdate = autoUpdate;
        await _appSettingsHandler.SetSystemSettingsAsync(_appSettingsHandler.SystemSettings);

        _logger.LogInformation("Set AutoUpdate to '{valueString}'", valueString);
        CloseApplication(0);
    }
}
