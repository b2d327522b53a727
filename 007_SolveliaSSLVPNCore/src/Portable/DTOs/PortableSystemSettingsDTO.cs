using Solvelia.SSLVPN.Models.Settings;
using System.ComponentModel.DataAnnotations; // Required for the Key attribute

namespace Solvelia.SSLVPN.Core.Portable.DTOs
{
    /// <summary>
    /// Represents a portable system settings DTO used for data transfer between modules or components.
    /// </summary>
    public class PortableSystemSettingsDTO
    {
        /// <summary>
        /// Id is always 1. ToDTO writes 1 too, so the system settings table keeps a single row.
        /// </summary>
        [Key]
        public int Id { get; set; } = 1;
        /// <summary>
        /// Stored as "True" or "False". Only text that exactly equals bool.TrueString reads back as
        /// true; anything else, including empty, gives false.
        /// </summary>
        public string PreventDnsLeaks { get; set; } = bool.FalseString;

        /// <summary>
        /// Converts the SystemSettings object to a PortableSystemSettingsDTO object.
        /// </summary>
        /// <param name="src">The SystemSettings object to convert.</param>
        /// <returns>The converted PortableSystemSettingsDTO object.</returns>
        public static PortableSystemSettingsDTO? ToDTO(SystemSettings src)
        {
            return new PortableSystemSettingsDTO
            {
                Id = 1,
                PreventDnsLeaks = src.PreventDnsLeaks.ToString(),
            };
        }

        /// <summary>
        /// Converts the current PortableSystemSettingsDTO object to a SystemSettings object.
        /// </summary>
        /// <returns>A SystemSettings object representing the current PortableSystemSettingsDTO.</returns>
        public SystemSettings? ToSystemSettings()
        {
            return new SystemSettings()
            {
                PreventDnsLeaks = PreventDnsLeaks.Equals(bool.TrueString),
            };
        }
    }
}
