using Solvelia.SSLVPN.Models.Settings;
using Solvelia.SSLVPN.Profiles;

namespace Solvelia.SSLVPN.Core;

/// <summary>
/// App settings of the client and the system settings applied from the profile.
/// </summary>
public interface IAppSettingsHandler
{
    public event Action? AppSettingsChanged;
    public event Action? SystemSettingsChanged;

    public AppSettings Settings { get; }
    public SystemSettings SystemSettings { get; }

    public void Initialize();
    public Task SetAppSettingsAsync(AppSettings appSettings);
    public Task SetSystemSettingsAsync(SystemSettings systemSettings);
    public Task SetProfile(Profile profile);
    public void SetSystemSettings(SystemSettings systemSettings);
}
