using System.Data;
using AutoMapper;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    /// <summary>
    /// profile to allow mapping between timeszones and database records
    /// </summary>
    public class TimezonesMappingProfile: Profile
    {
        /// <summary>
        /// profile to allow mapping between timeszones and database records
        /// </summary>
        public TimezonesMappingProfile()
        {
            // The direct casts need the TimeZoneID column to be a 32-bit int and TimeZone a
            // non-null string; another column type or a DBNull throws instead of converting.
            CreateMap<IDataRecord, Timezone>()
                .ForMember(dest => dest.Id, options => options.MapFrom(source => (int)source["TimeZoneID"]))
                .ForMember(dest => dest.Name, options => options.MapFrom(source => (string)source["TimeZone"]));
        }
    }
}
