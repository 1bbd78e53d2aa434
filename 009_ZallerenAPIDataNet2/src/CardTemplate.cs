namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// A card design stored on the Net2 server, used to print users' cards.
    /// </summary>
    public class CardTemplate : DataItem<int?>
    {
        public override int? Id { get; set; }
        public string Name { get; set; }
        public string Template { get; set; }
    }
}
