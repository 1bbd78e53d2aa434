/*
 * Maps a database row read through IDataRecord onto DoorWithStatusRaw, copying door id, comment
 * and status columns by name.
 */
using AutoMapper;
using System.Data;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    public class DoorWithStatusRawMappingProfile : Profile
    {
        public DoorWithStatusRawMappingProfile()
        {
            // Direct casts mean a DBNull or differently typed column value throws during mapping
            // instead of yielding a default.
            CreateMap<IDataRecord, DoorWithStatusRaw>()
                .ForMember(d => d.Id, options =>
                    options.MapFrom(rec => (int)rec[DatabaseColumnConstants.DatabaseColumnDoorId]))
                .ForMember(d => d.Name, options =>
                    options.MapFrom(rec => (string)rec[DatabaseColumnConstants.DatabaseColumnDoorComment]))
                .ForMember(d => d.StatusFlag, options =>
                    options.MapFrom(rec => (int)rec[DatabaseColumnConstants.DatabaseColumnDoorStatus]));
        }
    }
}
