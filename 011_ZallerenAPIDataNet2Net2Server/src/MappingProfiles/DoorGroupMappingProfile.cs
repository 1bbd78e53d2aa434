/*
 * Registers an AutoMapper mapping that builds a DoorGroup from a data-reader row, using its group
 * ID and description columns.
 */
using System.Data;
using AutoMapper;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    public class DoorGroupMappingProfile : Profile
    {
        public DoorGroupMappingProfile()
        {
            // A DBNull description fails the string cast and throws instead of mapping to null.
            CreateMap<IDataRecord, DoorGroup>()
                .ForMember(x => x.Id, options => options.MapFrom(r => (int)r["DGDoorGroupID"]))
                .ForMember(x => x.Name, options => options.MapFrom(r => (string)r["DGDescription"]));
        }
    }
}
