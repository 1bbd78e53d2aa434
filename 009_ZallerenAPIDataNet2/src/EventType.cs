/*
 * A data item that names an event type by its nullable integer id.
 */
namespace Zalleren.APIData.Net2
{
    public class EventType : DataItem<int?>
    {
        public override int? Id { get; set; }
        public string Name { get; set; }
    }
}
