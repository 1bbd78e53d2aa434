namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Item that records the group it belongs to.
    /// </summary>
    public interface IGroup
    {
        int? GroupId { get; set; }
        string GroupName { get; set; }
    }

    /// <summary>
    /// Item with a display name.
    /// </summary>
    public interface IEntityBase
    {
        string Name { get; set; }
    }

    /// <summary>
    /// Item with an identifier.
    /// </summary>
    public interface IEntityIdentifier
    {
        int? Id { get; set; }
    }
}
