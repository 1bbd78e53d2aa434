/*
 * Registers an AutoMapper map that turns a data record into a CardTemplate, with Name taken from
 * the Description column and Template from CardTemplate.
 */
namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    using AutoMapper;
    using Zalleren.APIData;
    using System.Data;

    public class CardTemplateMappingProfile : Profile
    {
        public CardTemplateMappingProfile()
        {
            this.CreateMap<IDataRecord, CardTemplate>()
                .ForMember(item => item.Id, options => options.MapFrom(row => (int)row["ID"]))
                .ForMember(tpl => tpl.Name, options => options.MapFrom(row => (string) row["Description"]))
                .ForMember(tpl => tpl.Template, options => options.MapFrom(row => (string) row["CardTemplate"]));                    
        }
    }
}
