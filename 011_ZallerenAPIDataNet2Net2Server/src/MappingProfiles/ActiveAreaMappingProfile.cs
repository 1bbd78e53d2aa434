/*
 * Registers an AutoMapper map from a data record to ActiveArea, reading AreaId and Name by column
 * name.
 */
namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    using AutoMapper;

    using System.Data;

    public class ActiveAreaMappingProfile : Profile
    {
        public ActiveAreaMappingProfile()
        {
            // The int and string casts throw if a column holds DBNull or another type.
            this.CreateMap<IDataRecord, ActiveArea>()
                .ForMember(item => item.AreaId, options => options.MapFrom(row => (int)row["areas_id"]))
                .ForMember(item => item.Name, options => options.MapFrom(row => (string)row["Name"]));
        }
    }
}
