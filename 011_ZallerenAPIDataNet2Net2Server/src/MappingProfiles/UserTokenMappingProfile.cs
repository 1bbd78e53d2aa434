/*
 * Sets up an AutoMapper map that builds UserToken objects from data record rows, reading each
 * column by name with a direct cast, which throws if a column holds DBNull.
 */
using System;
using System.Data;
using AutoMapper;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    public class UserTokenMappingProfile : Profile
    {
        public UserTokenMappingProfile()
        {
            CreateMap<IDataRecord, UserToken>()
                .ForMember(m => m.Id,
                    options => options.MapFrom(reader => (int)reader["Id"]))
                .ForMember(m => m.TokenType,
                    options => options.MapFrom(reader => Enum.GetName(typeof(UserTokenTypes), reader["Token_Type"])))
                .ForMember(m => m.TokenValue,
                    options => options.MapFrom(reader => (string)reader["Token_Value"]))
                .ForMember(m => m.IsLost,
                    options => options.MapFrom(reader => (bool)reader["Token_Is_Lost_Bool"]));
        }
    }
}
