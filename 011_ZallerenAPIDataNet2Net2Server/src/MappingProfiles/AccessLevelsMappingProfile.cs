/*
 * Registers an AutoMapper map from a data record to AccessLevel, filling Id and Name from the two
 * named columns when the map runs.
 */
namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    using AutoMapper;
    using System.Data;

    public class AccessLevelsMappingProfile : Profile
    {
        public AccessLevelsMappingProfile()
        {
            this.CreateMap<IDataRecord, AccessLevel>().ForMember(item => item.Id, options => options.MapFrom(row => (int)row["ActZones_id"])).ForMember(item => item.Name, options => options.MapFrom(row => (string)row["ActName"]));
        }
    }
}
