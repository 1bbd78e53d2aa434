/*
 * Builds a LockdownSummary from one database row by copying each of nine named columns onto the
 * property with the same name.
 */
using System.Data;
using AutoMapper;
using Zalleren.APIData.Net2;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    public class LockdownSummaryMappingProfile : Profile
    {
        public LockdownSummaryMappingProfile()
        {
            // Each value is unboxed with a direct cast, so the column's runtime type must match
            // exactly; a DBNull value or a long in Address would throw InvalidCastException
            // instead of becoming a default.
            CreateMap<IDataRecord, LockdownSummary>()
                .ForMember(x => x.DoorGroupName, options =>
                    options.MapFrom(source => (string)source["DoorGroupName"]))
                .ForMember(x => x.Address, options =>
                    options.MapFrom(source => (int)source["Address"]))
                .ForMember(x => x.Name, options =>
                    options.MapFrom(source => (string)source["Name"]))
                .ForMember(x => x.DeviceTypeID, options =>
                    options.MapFrom(source => (int)source["DeviceTypeID"]))
                .ForMember(x => x.DeviceType, options =>
                    options.MapFrom(source => (string)source["DeviceType"]))
                .ForMember(x => x.LockdownStatus, options =>
                    options.MapFrom(source => (bool)source["LockdownStatus"]))
                .ForMember(x => x.Active, options =>
                    options.MapFrom(source => (bool)source["Active"]))
                .ForMember(x => x.Expected, options =>
                    options.MapFrom(source => (bool)source["Expected"]))
                .ForMember(x => x.Success, options =>
                    options.MapFrom(source => (bool)source["Success"]));
        }
    }
}
