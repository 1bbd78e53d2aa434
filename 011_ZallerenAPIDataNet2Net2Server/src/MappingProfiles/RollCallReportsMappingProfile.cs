/*
 * Tells AutoMapper how to build a RollCallReport from one data row: id and creation time come
 * straight from named columns, and the nested AreaGroup is built by the private resolver.
 */
using System;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
  using System.Data;

  public class RollCallReportsMappingProfile : AutoMapper.Profile
  {
    public RollCallReportsMappingProfile()
    {
      CreateMap<IDataRecord, RollCallReport>()
        .ForMember(vmp => vmp.Id, options => options.MapFrom(data => (int)data["RollCallReportID"]))
        .ForMember(vmp => vmp.DateTimeCreated, options => options.MapFrom(data => (DateTime)data["CreateTime"]))
        .ForMember(vmp => vmp.AreaGroup, options => options.MapFrom<AreaGroupResolver>());
    }
    private class AreaGroupResolver : AutoMapper.IValueResolver<IDataRecord, RollCallReport, AreaGroup>
    {
      /// <summary>
      /// Makes a new AreaGroup from two columns of the same row on each call, ignoring destMember;
      /// a DBNull in either column makes its cast throw.
      /// </summary>
      public AreaGroup Resolve(IDataRecord source, RollCallReport destination, AreaGroup destMember,
        AutoMapper.ResolutionContext context)
      {
        var areaGroup = new AreaGroup(); 
        areaGroup.Id = (int)source["XAreaGroupId"]; 
        areaGroup.Name = (string)source["AreaDescription"];  
        return areaGroup;
      }
    }
  }
}
