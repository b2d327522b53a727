/*
 * Registers the AutoMapper maps that turn the Windows system-inventory model into the
 * system-information job DTO. Component maps (RAM, OS, CPU, interfaces, disks, security center,
 * BitLocker) are resolved by the SystemContext map when its ForPath members point at those types.
 * The two collection converters guard against null lists. Update details are not on the source
 * model; they come only from the mapping context's items.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using AutoMapper;
using Solvelia.SSLVPN.Worker.Aggregates;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs;
using Solvelia.SSLVPN.Models.System;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.SystemInformation;
using Solvelia.SSLVPN.DTOs.Update;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Mappings;

/// <summary>
/// mapping
/// </summary>
/// <seealso cref="AutoMapper.Profile" />
[SupportedOSPlatform("Windows")]
internal class SystemContextMapping : Profile
{
	/// <summary>
	/// Initializes a new instance of the <see cref="SystemContextMapping"/> class.
	/// </summary>
	public SystemContextMapping()
	{
		CreateMap<Ram, RamDTO>();
		CreateMap<Os, OsDTO>();
		CreateMap<Cpu, CpuDTO>();
		CreateMap<Interfaces, InterfacesDTO>();
		CreateMap<Hdd, HddDTO>();
		CreateMap<Wsc, WscDTO>();
		CreateMap<Bitlocker, BitlockerDTO>();
		// A null interface list becomes an empty array rather than null. Each element goes through
		// the Interfaces map above, and because Select is deferred, elements are mapped only when
		// the result is enumerated.
		CreateMap<IEnumerable<Interfaces>, IEnumerable<InterfacesDTO>>().ConvertUsing((src, _, context) =>
		{
			return src?.Select(hdd => context.Mapper.Map<InterfacesDTO>(hdd)) ?? Array.Empty<InterfacesDTO>();
		});

		// Same null-to-empty handling for disk lists, mapping each element with the Hdd map.
		CreateMap<IEnumerable<Hdd>, IEnumerable<HddDTO>>().ConvertUsing((src, _, context) =>
		{
			return src?.Select(hdd => context.Mapper.Map<HddDTO>(hdd)) ?? Array.Empty<HddDTO>();
		});

		CreateMap<SystemContext, SystemInformationDTO>()
			.ForPath(dest => dest.System.HardwareSerial, opt => opt.MapFrom(src => src.Identity.HardwareSerial))
			.ForPath(dest => dest.System.Hostname, opt => opt.MapFrom(src => src.Identity.MachineName))
			.ForPath(dest => dest.System.UptimeSeconds, opt => opt.MapFrom(src => src.ServiceUpTime))
			.ForPath(dest => dest.System.Hdd, opt => opt.MapFrom(src => src.Hdds))
			.ForPath(dest => dest.System.Interfaces, opt => opt.MapFrom(src => src.Interfaces))
			.ForPath(dest => dest.System.Cpu, opt => opt.MapFrom(src => src.CpuInformations))
			.ForPath(dest => dest.System.Ram, opt => opt.MapFrom(src => src.RamInformations))
			.ForPath(dest => dest.Os, opt => opt.MapFrom(src => src.Identity.OsInformations))
			.ForPath(dest => dest.Security.Wsc, opt => opt.MapFrom(src => src.WscInformations))
			.ForPath(dest => dest.Client.RulesetProfile, opt => opt.MapFrom(src => src.RulesetProfileType))
			.ForPath(dest => dest.Client.LastUpdate, opt => opt.MapFrom(src => src.LastUpdateDate))
			.ForPath(dest => dest.Client.CurrentVersion, opt => opt.MapFrom(src => src.CurrentVersion))
			.ForPath(dest => dest.Client.UptimeSeconds, opt => opt.MapFrom(src => src.ClientUpTime))
			.AfterMap((src, dest, context) =>
			{
				// The caller supplies update data under the key "UpdateOutputDTO" in the mapping
				// options' Items. A null value or a value of any other type takes the else branch.
				if (context.Items["UpdateOutputDTO"] is UpdateOutputDTO result)
				{
					dest.Client.UpdateVersion = result.Version;
					// True only for the Avaliable status. With any other status the version is
					// still copied, but this stays false.
					dest.Client.UpdateAvaliable = result.Status == Enumerations.Update.UpgradeStatus.Avaliable;
				}
				else
				{
					// Without update data, the client reports an empty version and no update
					// available.
					dest.Client.UpdateVersion = string.Empty;
					dest.Client.UpdateAvaliable = false;
				}


			});
	}
}
