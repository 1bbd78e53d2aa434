/*
 * Builds an AutoMapper map from a data record to LockdownStatus, reading the rule ID, rule type
 * and the expected, responded and reinstated door counts by column name.
 */
using AutoMapper;
using System.Data;
using Zalleren.APIData.Net2;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
  public class LockdownStatusMappingProfile : Profile
  {
    public LockdownStatusMappingProfile()
    {
      this.CreateMap<IDataRecord, LockdownStatus>()
          .ForMember(d => d.RuleID, options =>
          {
            // A database null in CIA_RuleID becomes a null RuleID instead of reaching the unboxing
            // cast, which would throw on DBNull.
            options.AllowNull();
            options.MapFrom(record => record.IsDBNull(record.GetOrdinal("CIA_RuleID")) ? (int?)null : (int?)record["CIA_RuleID"]);
          })
          .ForMember(d => d.RuleType, options => options.MapFrom(record => (int)record["CURT_ID"]))
          .ForMember(d => d.DoorsExpected, options => options.MapFrom(record => (int)record["NumDoorsExpected"]))
          .ForMember(d => d.DoorsResponded, options => options.MapFrom(record => (int)record["NumDoorsResponded"]))
          .ForMember(d => d.DoorsReinstated, options => options.MapFrom(record => (int)record["NumDoorsReinstated"]))
          ;
    }
  }
}
