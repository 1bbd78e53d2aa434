/*
 * Teaches AutoMapper to build an Operator from a data record row, copying each field from the
 * column of the same name with a direct cast.
 */
namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    using System.Data;
    using AutoMapper;

    public class OperatorMappingProfile : Profile
    {
        public OperatorMappingProfile()
        {
            // Each named column must exist and hold a value of exactly the cast type, since a
            // DBNull or a different numeric type makes the cast throw during mapping.
            this.CreateMap<IDataRecord, Operator>()
                .ForMember(d => d.UserID, options => options.MapFrom(r => (int)r["UserID"]))
                .ForMember(d => d.EncryptionType, options => options.MapFrom(r => (int)r["EncryptionType"]))
                .ForMember(d => d.OperatorRightsHash, options => options.MapFrom(r => (string)r["OperatorRightsHash"]))
                .ForMember(d => d.Username, options => options.MapFrom(r => (string)r["Username"]))
                .ForMember(d => d.PasswordHash, options => options.MapFrom(r => (string)r["PasswordHash"]))
                .ForMember(d => d.ViewEventsOverride, options => options.MapFrom(r => (bool)r["ViewEventsOverride"]))
                .ForMember(d => d.CustomTemplateId, options => options.MapFrom(r => (int)r["CustomTemplateId"]));
        }
    }
}
