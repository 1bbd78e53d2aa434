/*
 * Supplies an id, a name and a group id and name, which satisfies three interfaces with one set of
 * properties.
 */
namespace Zalleren.APIData.Net2
{
    public class EntityBase : IEntityBase, IEntityIdentifier, IGroup
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public int? GroupId { get; set; }
        public string GroupName { get; set; }
    }
}
