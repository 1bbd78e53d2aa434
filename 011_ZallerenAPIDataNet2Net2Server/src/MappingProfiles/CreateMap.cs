/*
 * Declares an empty internal generic class with two type parameters and no members.
 */
namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    using AutoMapper;


    internal class CreateMap<T1, T2>
    {
    }

}
