/*
 * Configures AutoMapper to build an AreaGroup from a data record. It reads AREA_SEL_ID into Id and
 * AREA_SEL_NAME into Name.
 */
using AutoMapper;
using System.Data;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    public class AreaGroupMappingProfile : Profile
    {
        public AreaGroupMappingProfile()
        {
            // Direct casts mean a NULL in either column makes the mapping throw.
            CreateMap<IDataRecord, AreaGroup>()
                .ForMember(d => d.Id, o => o.MapFrom(s => (int)s["AREA_SEL_ID"]))
                .ForMember(d => d.Name, o => o.MapFrom(s => (string)s["AREA_SEL_NAME"]));
        }
    }
}
