/*
 * Defines an AutoMapper map that turns a data-reader row into an IoBoard, taking BoardId, UnitName
 * and BoardMAC for Id, Name and MacAddress.
 */
using System.Data;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
	public class IoBoardMappingProfile : AutoMapper.Profile
	{
		public IoBoardMappingProfile()
		{
			// None of these columns is checked first, so a DBNull in any of them makes its cast
			// throw.
			CreateMap<IDataRecord, IoBoard>()
				.ForMember(dto => dto.Id, options => options.MapFrom(record => (int)record[@"BoardId"]))
				.ForMember(dto => dto.Name, options => options.MapFrom(record => (string)record[@"UnitName"]))
				.ForMember(dto => dto.MacAddress, options => options.MapFrom(record => (string)record[@"BoardMAC"]));
		}
	}
}
