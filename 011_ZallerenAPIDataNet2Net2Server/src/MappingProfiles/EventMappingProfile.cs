/*
 * Maps one row of an IDataRecord, such as the current row of a data reader, onto an Event by
 * reading each column by its name from ReaderColumnNames. Nullable numeric columns are tested with
 * IsDBNull on the column's ordinal, and text columns with IsDbNullOrEmpty, which yields null for
 * the member. Id and EventDate get no null test, so a DBNull in either makes its cast throw. Each
 * lambda runs against the record's current row, so the reader must already be positioned on a row.
 */
using AutoMapper;
using System;
using System.Data;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    public class EventMappingProfile : Profile
    {
        public EventMappingProfile()
        {
            // Every member is set from an explicit column expression rather than by name matching,
            // since IDataRecord exposes columns only through its indexer.
            CreateMap<IDataRecord, Event>()
                .ForMember(x => x.Id, options =>
                {
                    // An unboxing cast needs the stored value to be exactly an int; a long or
                    // short value throws InvalidCastException.
                    options.MapFrom(source => (int)source[ReaderColumnNames.EVENTIDCOLUMN]);
                })
                .ForMember(x => x.Where, options =>
                {
                    // AllowNull lets a null from MapFrom reach the member as null instead of a
                    // substituted value.
                    options.AllowNull();
                    // Where is filled from the message column, not a column of its own name.
                    options.MapFrom(source => source.IsDbNullOrEmpty(ReaderColumnNames.MESSAGECOLUMN) ? null : (string)source[ReaderColumnNames.MESSAGECOLUMN]);
                })
                .ForMember(x => x.EventDate, options =>
                {
                    // The offset comes from the DateTime's Kind: a Utc value gets offset zero,
                    // while an Unspecified 10:00 read on a UTC+2 host becomes 10:00 +02:00.
                    options.MapFrom(source => new DateTimeOffset((DateTime)source[ReaderColumnNames.DATECOLUMN]));
                })
                .ForMember(x => x.TokenNumber, options =>
                {
                    options.AllowNull();
                    // GetOrdinal resolves the name first, so a column absent from the result set
                    // throws rather than mapping to null.
                    options.MapFrom(source => source.IsDBNull(source.GetOrdinal(ReaderColumnNames.TOKENNOCOLUMN)) ? (int?)null : (int)source[ReaderColumnNames.TOKENNOCOLUMN]);
                })
                .ForMember(x => x.UserId, options =>
                {
                    options.AllowNull();
                    options.MapFrom(source => source.IsDBNull(source.GetOrdinal(ReaderColumnNames.USERIDCOLUMN)) ? (int?)null : (int)source[ReaderColumnNames.USERIDCOLUMN]);
                })
                .ForMember(x => x.EventTypeId, options =>
                {
                    options.AllowNull();
                    // Convert.ToInt16 accepts any convertible numeric type, unlike an unboxing
                    // cast, but a value outside -32768..32767, such as 40000, throws
                    // OverflowException.
                    options.MapFrom(source => source.IsDBNull(source.GetOrdinal(ReaderColumnNames.EVENTTYPEIDCOLUMN)) ? (short?)null : Convert.ToInt16(source[ReaderColumnNames.EVENTTYPEIDCOLUMN]));
                })
                .ForMember(x => x.EventTypeDescription, options =>
                {
                    options.AllowNull();
                    options.MapFrom(source => source.IsDbNullOrEmpty(ReaderColumnNames.EVENTDESCRIPTIONCOLUMN) ? null : (string)source[ReaderColumnNames.EVENTDESCRIPTIONCOLUMN]);
                })
                .ForMember(x => x.EventSubTypeId, options =>
                {
                    options.AllowNull();
                    options.MapFrom(source => source.IsDBNull(source.GetOrdinal(ReaderColumnNames.EVENTSUBTYPEIDCOLUMN)) ? (short?)null : Convert.ToInt16(source[ReaderColumnNames.EVENTSUBTYPEIDCOLUMN]));
                })
                .ForMember(x => x.EventSubTypeDescription, options =>
                {
                    options.AllowNull();
                    options.MapFrom(source => source.IsDbNullOrEmpty(ReaderColumnNames.EVENTSUBTYPEDESCRIPTIONCOLUMN) ? null : (string)source[ReaderColumnNames.EVENTSUBTYPEDESCRIPTIONCOLUMN]);
                })
                .ForMember(x => x.FirstName, options =>
                {
                    options.AllowNull();
                    options.MapFrom(source => source.IsDbNullOrEmpty(ReaderColumnNames.FIRSTNAMECOLUMN) ? null : (string)source[ReaderColumnNames.FIRSTNAMECOLUMN]);
                })
                .ForMember(x => x.MiddleName, options =>
                {
                    options.AllowNull();
                    options.MapFrom(source => source.IsDbNullOrEmpty(ReaderColumnNames.MIDDLENAMECOLUMN) ? null : (string)source[ReaderColumnNames.MIDDLENAMECOLUMN]);
                })
                .ForMember(x => x.LastName, options =>
                {
                    options.AllowNull();
                    options.MapFrom(source => source.IsDbNullOrEmpty(ReaderColumnNames.LASTNAMECOLUMN) ? null : (string)source[ReaderColumnNames.LASTNAMECOLUMN]);
                })
                .ForMember(x => x.Priority, options =>
                {
                    options.AllowNull();
                    options.MapFrom(source => source.IsDBNull(source.GetOrdinal(ReaderColumnNames.PRIORITYCOLUMN)) ? (short?)null : Convert.ToInt16(source[ReaderColumnNames.PRIORITYCOLUMN]));
                })
                .ForMember(x => x.LinkedEventId, options =>
                {
                    options.AllowNull();
                    // Same exact-int unboxing rule as Id applies once the value is non-null.
                    options.MapFrom(source => source.IsDBNull(source.GetOrdinal(ReaderColumnNames.LINKEDEVENTIDCOLUMN)) ? (int?)null : (int)source[ReaderColumnNames.LINKEDEVENTIDCOLUMN]);
                });
        }
    }
}
