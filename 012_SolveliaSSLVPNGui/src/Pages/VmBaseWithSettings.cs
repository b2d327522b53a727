using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Models.Settings;
using Solvelia.SSLVPN.Profiles;

namespace Solvelia.SSLVPN.Gui.Pages;

/// <summary>
/// Base for the settings tabs: the app and system settings, the profile settings that lock them,
/// and the writes of changed values through the settings handler.
/// </summary>
public class VmBaseWithSettings : VmBase
{
    private readonly IAppSettingsHandler _appSettingsHandler;
    private readonly ApplicationStore _applicationStore;

    public AppSettings Settings => _appSettingsHandler.Settings;

    public SystemSettings SystemSettings => _appSettingsHandler.SystemSettings;

    public ProfileSettings ProfileSettings => _applicationStore.ProfileSettings;

    public bool IsPortable => _applicationStore.IsPortable;

    public VmBaseWithSettings(IAppSettingsHandler appSettingsHandler, ApplicationStore applicationStore)
    {
        _appSettingsHandler = appSettingsHandler;
        _applicationStore = applicationStore;
    }

    /// <summary>
    /// Sets each named app setting to its value and stores the settings; a failure goes to the
    /// callback.
    /// </summary>
    protected async void SetSettings(Action<Exception> exceptionCallback, params (string Name, object? Value)[] settings)
    {
        try
        {
            var appSettings = _appSettingsHandler.Settings;
            foreach (var (name, value) in settings)
            {
                var property = appSettings.GetType().GetProperty(name) ?? throw new ArgumentException($"Unknown setting '{name}'");
                property.SetValue(appSettings, value);
            }

            await _appSettingsHandler.SetAppSettingsAsync(appSettings);
        }
        catch (Exception ex)
        {
            exceptionCallback(ex);
        }
    }

    protected async void SetSystemSettings(SystemSettings systemSettings)
    {
        await _appSettingsHandler.SetSystemSettingsAsync(systemSettings);
    }
}
