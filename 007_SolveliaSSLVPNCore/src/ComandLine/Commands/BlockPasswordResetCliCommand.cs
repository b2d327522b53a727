/*
 * Writes the BlockPasswordReset value into the app settings, not the system settings, from a
 * 'True'/'False' argument. It then shuts the application down with code 0 on success or 1 on a bad
 * value. Unlike the auto-update command, Execute runs the handler directly instead of waiting for
 * an event.
 */
using System.Text;

using Microsoft.Extensions.Logging;

namespace Solvelia.SSLVPN.Core.ComandLine.Commands;

internal class BlockPasswordResetCliCommand : CliCommandBase, ICliCommand
{
    private readonly IAppSettingsHandler _appSettingsHandler;
    private readonly ILogger _logger;
    private CliOptions? _cliOption;

    public BlockPasswordResetCliCommand(IAppSettingsHandler appSettingsHandler, ILoggerFactory loggerFactory)
    {
        _appSettingsHandler = appSettingsHandler;
        _logger = loggerFactory.CreateLogger<BlockPasswordResetCliCommand>();
    }

    public bool CanExecute() => IsAdmin;

    public Task Execute(CliOptions cliOption)
    {
        _cliOption = cliOption;
        // The settings were loaded when the pipe connected, before this runs, so AppSettingsChanged
        // has already fired; Initialize loads them only if that failed, then the value is written.
        _appSettingsHandler.Initialize();
        // The handler is called directly rather than through the event. Being async void, it
        // returns to Execute at its first await, so Execute completes before the settings are
        // saved.
        AppSettingsChanged();
        return Task.CompletedTask;
    }

    private async void AppSettingsChanged()
    {
        _appSettingsHandler.AppSettingsChanged -= AppSettingsChanged;

        string? valueString = Encoding.UTF8.GetString(_cliOption?.Value0 ?? Array.Empty<byte>());
        bool blockPasswordReset;

        // Ordinal comparison is case-sensitive: only exactly 'True' or 'False' match, so 'true'
        // exits with code 1.
        if (valueString.Equals(bool.TrueString, StringComparison.Ordinal))
        {
            blockPasswordReset = true;
        }
        else if (valueString.Equals(bool.FalseString, StringComparison.Ordinal))
        {
            blockPasswordReset = false;
        }
        else
        {
            _logger.LogInformation("Unexpected value '{valueString}' for BlockPasswordReset. Expected: 'True' or 'False'", valueString);
            CloseApplication(1);
            return;
        }

        // write value of password reset to app settings
        _appSettingsHandler.Settings.BlockPasswordReset = blockPasswordReset;
        // The application is closed only after the save task completes.
        await _appSettingsHandler.SetAppSettingsAsync(_appSettingsHandler.Settings);

        _logger.LogInformation("Set BlockPasswordReset to '{valueString}'", valueString);
        CloseApplication(0);
    }
}
