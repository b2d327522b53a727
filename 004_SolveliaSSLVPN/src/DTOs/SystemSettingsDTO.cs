using Solvelia.SSLVPN.Models.Settings;

namespace Solvelia.SSLVPN.DTOs
{
    /// <summary>
    /// Represents the stored form of the system settings, with every value kept as a string.
    /// </summary>
    public class SystemSettingsDTO
    {
        public string AutoUpdate { get; set; } = bool.TrueString;
        public string PreventDnsLeaks { get; set; } = bool.FalseString;
        public string SplitDns { get; set; } = bool.FalseString;
        public string ShowUpdateDialog { get; set; } = bool.TrueString;

        public SystemSettings ToSystemSettings()
        {
            return new SystemSettings
            {
                AutoUpdate = AutoUpdate.Equals(bool.TrueString),
                PreventDnsLeaks = PreventDnsLeaks.Equals(bool.TrueString),
                SplitDns = SplitDns.Equals(bool.TrueString),
                ShowUpdateDialog = ShowUpdateDialog.Equals(bool.TrueString)
            };
        }
    }
}
