/*
 * Defines an AutoMapper map that turns a data-reader row into an EventType, taking AlarmLogID as
 * the Id and AlarmLogName as the Name.
 */
using System.Data;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    public class EventTypesMappingProfile : AutoMapper.Profile
    {
        public EventTypesMappingProfile()
        {
            // Direct casts need a short and a string in the row, and a DBNull in either column
            // makes its cast throw.
            CreateMap<IDataRecord, EventType>()
                .ForMember(dto => dto.Id, options => options.MapFrom(record => (short) record[@"AlarmLogID"]))
                .ForMember(dto => dto.Name, options => options.MapFrom(record => (string) record[@"AlarmLogName"]));
        }
    }
}
