/*
 * Maps a data record row to a ListOperator with AutoMapper, reading each column by the name that
 * gw.ays returns; first name and surname may end up null, while the other columns are cast
 * directly.
 */
using System.Data;

using AutoMapper;


namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    /// <summary>
    /// Mapping configuration for an <see cref="ListOperator"/> and <see cref="IDataRecord"/> objects.
    /// </summary>
    public class ListOperatorMappingProfile : Profile
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="ListOperatorMappingProfile"/> class.
        /// </summary>
        public ListOperatorMappingProfile()
        {
            // UserID and DisplayName are cast with no null check, so a DBNull in either column
            // throws an InvalidCastException during mapping.
            CreateMap<IDataRecord, ListOperator>()
                .ForMember(user => user.UserID, options => options.MapFrom(input => (int)input[gw.ays(12407)]))
                .ForMember(user => user.FirstName, options =>
                {
                    options.AllowNull();
                    // When IsDbNullOrEmpty holds for the column, FirstName is set to null instead
                    // of casting, which avoids the exception a DBNull cast would raise.
                    options.MapFrom(input => input.IsDbNullOrEmpty(gw.ays(12384)) ? null : (string)input[gw.ays(12384)]);
                })
                .ForMember(user => user.Surname, options =>
                {
                    options.AllowNull();
                    // Surname follows the same null guard as FirstName.
                    options.MapFrom(input => input.IsDbNullOrEmpty(gw.ays(12318)) ? null : (string)input[gw.ays(12318)]);
                })
                .ForMember(user => user.DisplayName, options => options.MapFrom(input => (string)input[gw.ays(12298)]));
        }
    }
}
