/*
 * Builds a MusterPoint from a data record's MusterZoneId, Type and DeviceName columns.
 */
using AutoMapper;
using System;
using System.Data;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
	public class MusterPointMappingProfile : Profile
	{
		public MusterPointMappingProfile()
		{
			// Convert.ToInt16 lets Type be any numeric column type, while the direct casts on the
			// other two columns need exactly that boxed type, so a DBNull in them throws.
			CreateMap<IDataRecord, MusterPoint>()
				.ForMember(options => options.DeviceId, options => options.MapFrom(src => (int)src["MusterZoneId"]))
				.ForMember(options => options.ReaderId, options => options.MapFrom(src => (short)Convert.ToInt16(src["Type"])))
				.ForMember(options => options.ReaderName, options => options.MapFrom(src => (string)src["DeviceName"]));
		}
	}
}
