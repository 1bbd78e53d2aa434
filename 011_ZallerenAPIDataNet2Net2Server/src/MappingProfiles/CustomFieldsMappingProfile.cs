/*
 * Configures AutoMapper to turn a template row from a data record into a CustomFieldName, filling
 * in fallbacks when the type or length is missing.
 */
using AutoMapper;
using System.Data;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    public class CustomFieldsMappingProfile : Profile
    {
        public CustomFieldsMappingProfile()
        {
            CreateMap<IDataRecord, CustomFieldName>()
                .ForMember(d => d.Id, o => o.MapFrom(s => (int)s["IDTemplates"]))
                .ForMember(d => d.Name, o => o.MapFrom(s => (string)s["TemplateName"]))
                .ForMember(d => d.Type, o =>
                {
                    o.AllowNull();
                    // When MappingExtensions.IsDbNullOrEmpty reports TemplateType as missing, the
                    // literal text DefaultTemplateType is stored instead.
                    o.MapFrom(s => MappingExtensions.IsDbNullOrEmpty(s, "TemplateType") ? "DefaultTemplateType" : (string)s["TemplateType"]);
                })
                .ForMember(d => d.MaxLength, o =>
                {
                    o.AllowNull();
                    // A DBNull length becomes 0, so this map never yields null for MaxLength.
                    o.MapFrom(s => s["MaxStringLength"] == System.DBNull.Value ? 0 : (int)s["MaxStringLength"]);
                });
        }
    }
}
