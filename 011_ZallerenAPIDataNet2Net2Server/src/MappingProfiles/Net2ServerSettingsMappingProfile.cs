/*
 * Maps settings rows from a data record into string-bool pairs and ServerProperties, using
 * defaults for DBNull columns and the injected language service to turn the language id into a
 * tag.
 */
using Zalleren.APIData.Net2.Net2Server.Adapters;
using Zalleren.APIData.Net2.Net2Server.LanguageService.Contract;
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Data;

// Mappings for settings from Net2 Server

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
	public class Net2ServerSettingsMappingProfile : Profile
	{
		public Net2ServerSettingsMappingProfile(ILanguageService languageService)
		{
			// ConstructUsing is used because KeyValuePair has no settable members, and Value must
			// be a boxed bool.
			CreateMap<IDataRecord, KeyValuePair<string, bool>>()
				.ConstructUsing(src => new KeyValuePair<string, bool>((string)src["Name"], (bool)src["Value"]));
			// A DBNull language id is looked up as Net2 id 0, a null PINLength becomes 5 and a
			// null timeout becomes 0.
			CreateMap<IDataRecord, ServerProperties>()
				.ForMember(options => options.LCID, options => { options.AllowNull(); options.MapFrom(src => src["NET2LanguageID"] == DBNull.Value ? languageService.GetLanguageTagFromNet2LanguageId(0) : languageService.GetLanguageTagFromNet2LanguageId(src.GetVarBinaryInt("NET2LanguageID"))); })
				.ForMember(options => options.PINLength, options => { options.AllowNull(); options.MapFrom(src => src["PINLength"] == DBNull.Value ? 5 : src.GetVarBinaryInt("PINLength")); })
				.ForMember(options => options.InactiveSessionTimeout, options => { options.AllowNull(); options.MapFrom(src => src["InactiveSessionTimeout"] == DBNull.Value ? 0 : src.GetVarBinaryInt("InactiveSessionTimeout")); });
		}
	}
}
