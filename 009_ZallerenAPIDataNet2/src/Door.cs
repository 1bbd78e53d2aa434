namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Door identified by id with its display name.
    /// </summary>
    public class Door : DataItem<int?>
    {
        public override int? Id { get; set; }
        public string Name { get; set; }
    }
}
