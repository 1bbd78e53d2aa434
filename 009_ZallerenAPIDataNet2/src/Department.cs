namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Department identified by id with its name.
    /// </summary>
    public class Department : DataItem<int?>
    {
        public override int? Id { get; set; }
        public string Name { get; set; }
    }
}
