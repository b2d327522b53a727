/*
 * Maps system settings to and from their portable string form: PreventDnsLeaks is written with
 * ToString and read back as true only when the text exactly equals bool.TrueString.
 */
using AutoMapper;
using Solvelia.SSLVPN.Core.Portable.DTOs;
using Solvelia.SSLVPN.Models.Settings;

namespace Solvelia.SSLVPN.Core.Portable.Mappings
{
    internal class PortableSystemSettingsMapping : Profile
    {
        public PortableSystemSettingsMapping()
        {
            CreateMap<PortableSystemSettingsDTO, SystemSettings>()
                .ForPath(dest => dest.PreventDnsLeaks, opt => opt.MapFrom(src => src.PreventDnsLeaks.Equals(bool.TrueString)));

            CreateMap<SystemSettings, PortableSystemSettingsDTO>()
               .ForPath(dest => dest.PreventDnsLeaks, opt => opt.MapFrom(src => src.PreventDnsLeaks.ToString()));
        }
    }
}
