/*
 * Registers an AutoMapper mapping that builds a DoorAccessRight from a data-reader row, reading
 * the door access group and time profile ID columns by name.
 */
using System.Data;
using AutoMapper;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    public class DoorAccessRightMappingProfile : Profile
    {
        public DoorAccessRightMappingProfile()
        {
            // Each cast unboxes, so the column must hold an exact int; DBNull or a long throws
            // InvalidCastException.
            CreateMap<IDataRecord, DoorAccessRight>()
                .ForMember(x => x.Id, options => options.MapFrom(r => (int)r["DACDoorAccessGroupID"]))
                .ForMember(x => x.TimezoneId, options => options.MapFrom(r => (int)r["TimeProfileID"]));
        }
    }
}
