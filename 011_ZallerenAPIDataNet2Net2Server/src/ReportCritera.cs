namespace Zalleren.APIData.Net2.Net2Server
{
    /// <summary>
    /// A key value pair representing a custom report view column criteria 
    /// where the key is the ID of the column and the value is the criteria for that ID. 
    /// </summary>
    public class ReportCriteria
    {
        public int Id { get; set; }
        public string SQL { get; set; }
        public int? DateRange { get; set; }
    }

    /// <summary>
    /// A collection of data items returned by a report, a list of rows with each row containing a collection of columns.
    /// </summary>
    public class ReportItems
    {
        /// <summary>
        /// The list of rows returned by a report, with each row containing a collection of columns.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> RawData { get; set; }
    }

}
