/*
 * Registers an AutoMapper map that builds a RollCallReportItem from one database row exposed as
 * IDataRecord, reading each member from a column named in SQLConstants. Id and last access time
 * are cast directly, while the text members become null when IsDbNullOrEmpty reports their column
 * as empty.
 */
using AutoMapper;
using System;
using System.Data;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    /// <summary>
    /// Automapper Profile class that helps map to/from the Aggregate Roll Call Report Item model from other internal models,
    /// by handling the correct mapping from the SQL Datarecord item
    /// </summary>
    public class RollCallReportItemsMappingProfile : Profile
    {
        #region Constructors
        public RollCallReportItemsMappingProfile()
        {
            // UserId and LastAccessTime have no null check, so those columns must hold a non-null
            // int and DateTime, or the cast throws while mapping.
            CreateMap<IDataRecord, RollCallReportItem>()
                .ForMember(dest => dest.UserId, opt => opt.MapFrom(src => (int)src[SQLConstants.nonPersonnelId]))
                .ForMember(dest => dest.FirstName, opt =>
                {
                    // AllowNull keeps the explicit null from the conditional below rather than
                    // letting AutoMapper substitute a default value.
                    opt.AllowNull();
                    opt.MapFrom(src => src.IsDbNullOrEmpty(SQLConstants.F_nonprive) ? null : (string)src[SQLConstants.F_nonprive]);
                })
                .ForMember(dest => dest.LastName, opt =>
                {
                    opt.AllowNull();
                    opt.MapFrom(src => src.IsDbNullOrEmpty(SQLConstants.F_nonum) ? null : (string)src[SQLConstants.F_nonum]);
                })
                .ForMember(dest => dest.LastAccessTime, opt => opt.MapFrom(src => (DateTime)src[SQLConstants.LastAccessTime]))
                .ForMember(dest => dest.LastKnownPosition, opt =>
                {
                    opt.AllowNull();
                    opt.MapFrom(src => src.IsDbNullOrEmpty(SQLConstants.PassName) ? null : (string)src[SQLConstants.PassName]);
                })
                .ForMember(dest => dest.PhoneNumber, opt =>
                {
                    opt.AllowNull();
                    opt.MapFrom(src => src.IsDbNullOrEmpty(SQLConstants.TelNo) ? null : (string)src[SQLConstants.TelNo]);
                })
                .ForMember(dest => dest.MusteredAt, opt =>
                {
                    opt.AllowNull();
                    // MusteredAt is read as a string, so the column must hold text when it is not
                    // empty.
                    opt.MapFrom(src => src.IsDbNullOrEmpty(SQLConstants.MusteredTime) ? null : (string)src[SQLConstants.MusteredTime]);
                });
        }
        #endregion
    }
}
