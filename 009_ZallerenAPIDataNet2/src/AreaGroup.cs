namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Area group identified by id with its name.
    /// </summary>
    public class AreaGroup : DataItem<int?>
    {
        public override int? Id { get; set; }
        public string Name { get; set; }
    }
}
