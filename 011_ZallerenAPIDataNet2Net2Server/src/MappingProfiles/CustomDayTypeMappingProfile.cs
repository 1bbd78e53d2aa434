/*
 * Registers an AutoMapper map that builds a CustomDayType from a data record's cd_type_id and
 * type_name columns, cast directly to int and string.
 */
namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles;

using System.Data;
using AutoMapper;

public class CustomDayTypeMappingProfile : Profile
{
    public CustomDayTypeMappingProfile()
    {
        this.CreateMap<IDataRecord, CustomDayType>()
            .ForMember(
                source => source.Id,
                options => options.MapFrom(record => (int)record["cd_type_id"]))
            .ForMember(
                source => source.Name,
                options => options.MapFrom(record => (string)record["type_name"]));
    }
}
