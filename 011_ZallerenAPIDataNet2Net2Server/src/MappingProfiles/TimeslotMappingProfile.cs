using AutoMapper;
using System;
using System.Data;
using System.Globalization;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    /// <summary>
    /// profile to allow mapping between timeslots and database records
    /// </summary>
    public class TimeslotMappingProfile: Profile
    {
        /// <summary>
        /// create the mappings in the constructor
        /// </summary>
        public TimeslotMappingProfile()
        {
            // Only the time of day is kept from the TimeSlot and EndTime columns, formatted as
            // 24-hour text with the invariant culture, so 14:05:00 always renders as "14:05:00"
            // whatever the server culture. A DBNull in either column makes the cast throw.
            CreateMap<IDataRecord, Timeslot>()
                .ForMember(m => m.SlotID, options => options.MapFrom(d => Convert.ToInt32(d["TimeSlotID"])))
                .ForMember(m => m.StartTime, options => options.MapFrom(d => string.Format(CultureInfo.InvariantCulture, "{0:HH:mm:ss}", (DateTime)d["TimeSlot"])))
                .ForMember(m => m.EndTime, options => options.MapFrom(d => string.Format(CultureInfo.InvariantCulture, "{0:HH:mm:ss}", (DateTime)d["EndTime"])))

                .ForMember(m => m.DayID, options => options.MapFrom(d => Convert.ToInt32(d["DayID"])));
        }
    }
}
