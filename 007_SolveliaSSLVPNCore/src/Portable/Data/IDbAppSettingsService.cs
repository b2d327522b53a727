using Solvelia.SSLVPN.Core.Portable.DTOs;

namespace Solvelia.SSLVPN.Core.Portable.Data
{
    /// <summary>
    /// The app and system settings of the portable edition in its database.
    /// </summary>
    public interface IDbAppSettingsService
    {
        PortableSettingsDTO? GetSettings();
        PortableSystemSettingsDTO? GetSysSettings();
        Task<bool> AddSettingsAsync(PortableSettingsDTO settingsDTO);
        Task<bool> AddSystemSettingsAsync(PortableSystemSettingsDTO settingsDTO);
    }
}
