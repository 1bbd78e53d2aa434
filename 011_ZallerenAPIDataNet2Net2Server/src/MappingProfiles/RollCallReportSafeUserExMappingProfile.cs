
/*
 * Tells AutoMapper how to build a RollCallReportSafeUserEx from one data row, reading three
 * columns by name.
 */
namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
  using System.Data;

  public class RollCallReportSafeUserExMappingProfile : AutoMapper.Profile
  {
    public RollCallReportSafeUserExMappingProfile()
    {
      // Each column is cast directly, so a null (DBNull) or differently typed value throws while
      // the row is mapped.
      CreateMap<IDataRecord, RollCallReportSafeUserEx>()
        .ForMember(vmp => vmp.Id, options => options.MapFrom(data => (int)data["RollCallReportEntryID"]))
        .ForMember(vmp => vmp.Name, options => options.MapFrom(data => (string)data["FullName"]))
        .ForMember(vmp => vmp.UserId, options => options.MapFrom(data => (int)data["UserID"]));
    }
  }
}
