/*
 * Defines an AutoMapper map that turns a data-reader row into an IoBoardInput, with its input ID,
 * friendly name, local index and pressed flag.
 */
using System.Data;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
	public class IoBoardInputMappingProfile : AutoMapper.Profile
	{
		public IoBoardInputMappingProfile()
		{
			CreateMap<IDataRecord, IoBoardInput>()
				.ForMember(dto => dto.InputID, options => options.MapFrom(record => (int)record[@"BoardInputID"]))
				.ForMember(dto => dto.Name, options =>
				{
					// Only the friendly name is guarded: when the check is true the mapping yields
					// null, and AllowNull lets that null reach the DTO.
					options.AllowNull();
					options.MapFrom(record => record.IsDbNullOrEmpty(@"InputFriendlyName") ? null : (string)record[@"InputFriendlyName"]);
				})
				.ForMember(dto => dto.LocalIndex, options => options.MapFrom(record => (int)record[@"InputIndex"]))
				.ForMember(dto => dto.IsPressed, options => options.MapFrom(record => (bool)record[@"isPressed"]));
		}
	}
}
