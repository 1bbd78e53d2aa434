/*
 * Maps one row of an IDataRecord, such as the current row of a data reader, onto an EventLocal
 * through AutoMapper. Each destination member is filled from a column looked up by name. String
 * columns yield null when IsDbNullOrEmpty holds for them, the other nullable columns yield null on
 * DBNull, and the remaining values are cast or converted to the member's type.
 */
using AutoMapper;
using System;
using System.Data;


namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    /// <summary>
    /// AutoMapper uses the maps created in the constructor only after this profile is added to a
    /// mapper configuration.
    /// </summary>
    public class EventLocalMappingProfile : Profile
    {
        /// <summary>
        /// Columns are looked up by name, so their order in the result set does not matter, but
        /// every named column must be present or GetOrdinal and the indexer fail.
        /// </summary>
        public EventLocalMappingProfile() : base()
        {
            // Id and EventTime are read with no null check, so those columns must hold values. The
            // UTC time is marked DateTimeKind.Utc before it is wrapped, so a stored 10:00 becomes
            // 10:00 +00:00 instead of taking the local offset. Type, subtype and priority go
            // through Convert.ToInt16, which accepts any numeric column type but throws outside
            // -32768..32767. The int members use direct casts, which need int columns.
            // DeviceDeleted is true only for a non-null 1, so null, 0 or 2 all give false.
            CreateMap<IDataRecord, EventLocal>()
                .ForMember(m => m.Id, options => options.MapFrom(ird => (int)ird["puEvtLocalID"]))
                .ForMember(m => m.DeviceName, options => { options.AllowNull(); options.MapFrom(ird => ird.IsDbNullOrEmpty("puDeviceName") ? null : (string)ird["puDeviceName"]); })
                .ForMember(m => m.EventTime, options => options.MapFrom(ird => new DateTimeOffset(DateTime.SpecifyKind((DateTime)ird["puUTCEvtTime"], DateTimeKind.Utc))))
                .ForMember(m => m.CardNo, options => { options.AllowNull(); options.MapFrom(ird => ird.IsDBNull(ird.GetOrdinal("puCardNo")) ? (int?)null : (int)ird["puCardNo"]); })
                .ForMember(m => m.UserID, options => { options.AllowNull(); options.MapFrom(ird => ird.IsDBNull(ird.GetOrdinal("puUserID")) ? (int?)null : (int)ird["puUserID"]); })
                .ForMember(m => m.EventType, options => { options.AllowNull(); options.MapFrom(ird => ird.IsDBNull(ird.GetOrdinal("puEventType")) ? (short?)null : Convert.ToInt16(ird["puEventType"])); })
                .ForMember(m => m.EventDescription, options => { options.AllowNull(); options.MapFrom(ird => ird.IsDbNullOrEmpty("puEventDescription") ? null : (string)ird["puEventDescription"]); })
                .ForMember(m => m.EventSubType, options => { options.AllowNull(); options.MapFrom(ird => ird.IsDBNull(ird.GetOrdinal("puEventSubtype")) ? (short?)null : Convert.ToInt16(ird["puEventSubtype"])); })
                .ForMember(m => m.EventDetails, options => { options.AllowNull(); options.MapFrom(ird => ird.IsDbNullOrEmpty("puEventDetails") ? null : (string)ird["puEventDetails"]); })
                .ForMember(m => m.FirstName, options => { options.AllowNull(); options.MapFrom(ird => ird.IsDbNullOrEmpty("puFirstname") ? null : (string)ird["puFirstname"]); })
                .ForMember(m => m.MiddleName, options => { options.AllowNull(); options.MapFrom(ird => ird.IsDbNullOrEmpty("puMiddlename") ? null : (string)ird["puMiddlename"]); })
                .ForMember(m => m.Surname, options => { options.AllowNull(); options.MapFrom(ird => ird.IsDbNullOrEmpty("puSurname") ? null : (string)ird["puSurname"]); })
                .ForMember(m => m.Priority, options => { options.AllowNull(); options.MapFrom(ird => ird.IsDBNull(ird.GetOrdinal("puEvtPriority")) ? (short?)null : Convert.ToInt16(ird["puEvtPriority"])); })
                .ForMember(m => m.LinkedEvent, options => { options.AllowNull(); options.MapFrom(ird => ird.IsDBNull(ird.GetOrdinal("puEventLinkID")) ? (int?)null : (int)ird["puEventLinkID"]); })
                .ForMember(m => m.Address, options => { options.AllowNull(); options.MapFrom(ird => ird.IsDBNull(ird.GetOrdinal("puAddress")) ? (int?)null : (int)ird["puAddress"]); })
                .ForMember(m => m.PeripheralID, options => { options.AllowNull(); options.MapFrom(ird => ird.IsDBNull(ird.GetOrdinal("puPeripheralID")) ? (int?)null : (int)ird["puPeripheralID"]); })
                .ForMember(m => m.IOBoardID, options => { options.AllowNull(); options.MapFrom(ird => ird.IsDBNull(ird.GetOrdinal("puIOBoardID")) ? (int?)null : (int)ird["puIOBoardID"]); })
                .ForMember(m => m.DoorGroupID, options => { options.AllowNull(); options.MapFrom(ird => ird.IsDBNull(ird.GetOrdinal("puDoorGroupID")) ? (int?)null : (int)ird["puDoorGroupID"]); })
                .ForMember(m => m.DeviceDeleted, options => options.MapFrom(ird => !ird.IsDBNull(ird.GetOrdinal("puDeviceDeleted")) && (int)ird["puDeviceDeleted"] == 1));
        }
    }
}
