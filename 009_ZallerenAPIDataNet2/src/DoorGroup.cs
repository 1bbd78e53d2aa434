namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Door group identified by id with its name.
    /// </summary>
    public class DoorGroup : DataItem<int?>
    {
        public override int? Id { get; set; }
        public string Name { get; set; }
    }
}
