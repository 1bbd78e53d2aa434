/*
 * AutoMapper profile that reads the CIA_Activate and CIA_Deactivate columns of a data record into
 * the Activate and Deactivate flags of LockdownRulesExist.
 */
using System;
using AutoMapper;
using System.Data;


namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
  public class LockdownRulesExistMappingProfile : Profile
  {
    public LockdownRulesExistMappingProfile()
    {
      // Each flag is true only when its column converts to exactly 1, so 0 and 2 both give false.
      this.CreateMap<IDataRecord, LockdownRulesExist>()
          .ForMember(d => d.Activate, options => options.MapFrom(record => Convert.ToInt32(record["CIA_Activate"]) == 1))
          .ForMember(d => d.Deactivate, options => options.MapFrom(record => Convert.ToInt32(record["CIA_Deactivate"]) == 1));
    }
  }
}
