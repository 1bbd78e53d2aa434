/*
 * A data item that names an event subtype by its nullable integer id.
 */
namespace Zalleren.APIData.Net2
{
    public class EventSubType : DataItem<int?>
    {
        public override int? Id { get; set; }
        public string Name { get; set; }
    }
}
