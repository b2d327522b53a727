using Solvelia.SSLVPN.DTOs;

namespace Solvelia.SSLVPN.Models.Settings;

/// <summary>
/// The machine-wide settings the service keeps, stored through <see cref="SystemSettingsDTO"/>.
/// </summary>
public class SystemSettings : SettingsBase
{
    public bool AutoUpdate { get; set; } = true;
    public bool PreventDnsLeaks { get; set; }

    /// <summary>
    /// Registers name resolution rules for the DNS suffix of each connected VPN.
    /// </summary>
    public bool SplitDns { get; set; }

    /// <summary>
    /// Whether the GUI shows the dialog that offers an available update.
    /// </summary>
    public bool ShowUpdateDialog { get; set; } = true;

    public SystemSettings()
    {
    }

    public SystemSettings(SystemSettings other)
    {
        AutoUpdate = other.AutoUpdate;
        PreventDnsLeaks = other.PreventDnsLeaks;
        SplitDns = other.SplitDns;
        ShowUpdateDialog = other.ShowUpdateDialog;
    }

    public SystemSettingsDTO ToDTO()
    {
        return new SystemSettingsDTO
        {
            AutoUpdate = AutoUpdate.ToString(),
            PreventDnsLeaks = PreventDnsLeaks.ToString(),
            SplitDns = SplitDns.ToString(),
            ShowUpdateDialog = ShowUpdateDialog.ToString()
        };
    }
}
