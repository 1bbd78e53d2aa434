/*
 * A data item that names a custom day type by its nullable integer id.
 */
namespace Zalleren.APIData.Net2
{
    public class CustomDayType : DataItem<int?>
    {
        public override int? Id { get; set; }
        public string Name { get; set; }
    }
}
