namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// IO board identified by id and MAC address.
    /// </summary>
    public class IoBoard : DataItem<int?>
    {
        /// <summary>
        /// Unique identifier of the IO board
        /// </summary>
        public override int? Id { get; set; }
        /// <summary>
        /// Mac address of the IO board
        /// </summary>
        public string MacAddress { get; set; }
        /// <summary>
        /// Assigned name of IO board
        /// </summary>
        public string Name { get; set; }
    }
}
