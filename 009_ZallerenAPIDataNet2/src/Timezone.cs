namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Timezone identified by id with its name; TimezoneDetail adds its time slots.
    /// </summary>
    public class Timezone : DataItem<int?>
    {
        public override int? Id { get; set; }
        public string Name { get; set; }
    }
}
