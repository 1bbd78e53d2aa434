/*
 * Registers an AutoMapper map that builds an AccessLevelDetailRow from a data record, taking
 * AreaID and TimezoneID from the named columns by unboxing cast.
 */
namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    using AutoMapper;
    using System.Data;

    public class AccessLevelDetailRowMappingProfile : Profile
    {
        public AccessLevelDetailRowMappingProfile()
        {
            this.CreateMap<IDataRecord, AccessLevelDetailRow>().ForMember(item => item.AreaID, options => options.MapFrom(row => (int)row["ACarea_id"])).ForMember(item => item.TimezoneID, options => options.MapFrom(row => (int)row["Actimezone_id"]));
        }
    }
}
