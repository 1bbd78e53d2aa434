/*
 * Registers an AutoMapper map that fills a CustomDay from a data record, reading each property
 * from a named column and casting it directly, so the record must hold those columns with matching
 * types.
 */
namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles;

using System;
using System.Data;
using AutoMapper;

public class CustomDayMappingProfile : Profile
{
    public CustomDayMappingProfile()
    {
        this.CreateMap<IDataRecord, CustomDay>()
            .ForMember(
                source => source.Id,
                options => options.MapFrom(record => (int)record["id"]))
            .ForMember(
                source => source.Name,
                options => options.MapFrom(record => (string)record["name"]))
            .ForMember(
                source => source.Date,
                options => options.MapFrom(record => (DateTime)record["date"]))
            .ForMember(
                source => source.SendToACU,
                options =>
                {
                    options.AllowNull();

                    // Casting DBNull.Value to bool? would throw, so the column is tested by
                    // ordinal first and a database null becomes a null SendToACU, which AllowNull
                    // lets through.
                    options.MapFrom(record =>
                        record.IsDBNull(record.GetOrdinal("send_to_acu"))
                            ? (bool?)null
                            : (bool?)record["send_to_acu"]);
                })
            .ForMember(
                source => source.CustomDayTypeID,
                options => options.MapFrom(record => (int)record["cd_type_id"]))
            .ForMember(
                source => source.Repeated,
                options => options.MapFrom(record => (bool)record["repeated"]));
    }
}
