/*
 * Configures AutoMapper to build a Department from a data record, reading IDDepartments into Id
 * and DepartmentName into Name.
 */
using AutoMapper;
using System.Data;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    public class DepartmentsMappingProfile : Profile
    {
        public DepartmentsMappingProfile()
        {
            // A NULL in either column makes these casts throw.
            CreateMap<IDataRecord, Department>()
                .ForMember(d => d.Id, o => o.MapFrom(s => (int)s["IDDepartments"]))
                .ForMember(d => d.Name, o => o.MapFrom(s => (string)s["DepartmentName"]));
        }
    }
}
