/*
 * Registers an AutoMapper mapping that builds a Door from a data-reader row, using its door ID and
 * display-name columns.
 */
using System.Data;
using AutoMapper;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    public class DoorMappingProfile : Profile
    {
        public DoorMappingProfile()
        {
            // Columns are read by name, so a query that lacks either one makes the mapping fail.
            CreateMap<IDataRecord, Door>()
                .ForMember(x => x.Id, options => options.MapFrom(r => (int)r["DTDoorID"]))
                .ForMember(x => x.Name, options => options.MapFrom(r => (string)r["DTDisplayName"]));
        }
    }
}
