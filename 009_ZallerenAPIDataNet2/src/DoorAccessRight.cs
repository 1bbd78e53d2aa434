namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Id here is the door id, not the id of the right itself.
    /// </summary>
    public class DoorAccessRight : DataItem<int?>
    {
        /// <summary>
        /// Door Id
        /// </summary>
        public override int? Id { get; set; }

        /// <summary>
        /// Timezone Id
        /// </summary>
        public int TimezoneId { get; set; }
    }
}
