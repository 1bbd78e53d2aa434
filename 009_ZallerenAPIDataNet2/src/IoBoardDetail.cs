namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// IO board together with its inputs and outputs.
    /// </summary>
    public class IoBoardDetail : DataItem<int?>
    {
        public override int? Id { get; set; }
        /// <summary>
        /// Mac address of the IO board
        /// </summary>
        public string MacAddress { get; set; }
        /// <summary>
        /// Assigned name of IO board
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The IO board inputs
        /// </summary>
        public IoBoardInput[] Inputs { get; set; }
        /// <summary>
        /// The IO board outputs
        /// </summary>
        public IoBoardOutput[] Outputs { get; set; }
    }
}
