/*
 * Registers an AutoMapper mapping that builds an EventSubType from a data-reader row, using its
 * record ID and description columns.
 */
using System.Data;
using AutoMapper;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    public class EventSubTypesMappingProfile : Profile
    {
        public EventSubTypesMappingProfile()
        {
            CreateMap<IDataRecord, EventSubType>()
                .ForMember(x => x.Id, options => options.MapFrom(r => (short)r["EGRecordID"]))
                .ForMember(x => x.Name, options => options.MapFrom(r => (string)r["Description"]));
        }
    }
}
