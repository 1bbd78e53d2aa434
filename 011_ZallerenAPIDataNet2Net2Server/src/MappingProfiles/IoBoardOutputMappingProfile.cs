using System.Data;

using AutoMapper;


namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    /// <summary>
    /// Mapping configuration for an <see cref="IoBoardOutput"/> and <see cref="IDataRecord"/> objects.
    /// </summary>
    public class IoBoardOutputMappingProfile : Profile
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="IoBoardOutputMappingProfile"/> class.
        /// </summary>
        public IoBoardOutputMappingProfile()
        {
            // Each row must supply the output ID, local index and energised columns as non-null
            // values of these exact types, because the direct casts throw on DBNull or a different
            // type.
            CreateMap<IDataRecord, IoBoardOutput>()
                .ForMember(io => io.OutputID, options => options.MapFrom(input => (int)input[gw.ays(13882)]))
                .ForMember(io => io.Name, options =>
                {
                    // The name may come out null, so AllowNull keeps AutoMapper from substituting
                    // a default.
                    options.AllowNull();
                    options.MapFrom(input => input.IsDbNullOrEmpty(gw.ays(13599)) ? null : (string)input[gw.ays(13599)]);
                })
                .ForMember(io => io.LocalIndex, options => options.MapFrom(input => (int)input[gw.ays(15150)]))
                .ForMember(io => io.IsEnergised, options => options.MapFrom(input => (bool)input[gw.ays(16262)]));
        }
    }
}
