/*
 * AutoMapper profile that turns rows read through IDataRecord into Report, ReportItems and
 * ReportCriteria objects by reading named columns; each map takes effect once the profile is added
 * to a mapper configuration.
 */
using Zalleren.APIData.Net2.Net2Server.MappingProfiles;
using AutoMapper;
using System.Data;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    public class ReportsMappingProfile : Profile
    {
        public ReportsMappingProfile()
        {
            // The direct casts throw InvalidCastException when ReportID or Name holds DBNull or
            // another type.
            CreateMap<IDataRecord, Report>()
                .ForMember(o => o.Id, options => options.MapFrom(reader => (int)reader["ReportID"]))
                .ForMember(o => o.Name, options => options.MapFrom(reader => (string)reader["Name"]));
            
            // RawData is built by ReportRowItemsResolver rather than from a single named column.
            CreateMap<IDataRecord, ReportItems>()
            .ForMember(o => o.RawData, options => options.MapFrom<ReportRowItemsResolver>());

            // The DateRange conversion to int? maps a DBNull column to
            // null.
            CreateMap<IDataRecord, ReportCriteria>()
                .ForMember(o => o.Id, options => options.MapFrom(reader => (int)reader["ReportCriteriaID"]))
                .ForMember(o => o.SQL, options => options.MapFrom(reader => (string)reader["SQL"]))
                .ForMember(o => o.DateRange, options => options.MapFrom(reader => reader["RAC_DateSpan"] as int?));
        }
    }
}
