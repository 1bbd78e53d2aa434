/*
 * Wraps a ReportCriteriaTypes value.
 */
using System;

namespace Zalleren.APIData.Net2
{
    public class ReportCriteriaType
    {
        public ReportCriteriaTypes Name { get; set; }

        /// <summary>
        /// Id is the enum's integer value, and setting Id replaces Name.
        /// </summary>
        public int Id { get { return (Int32)Name; } set { Name = (ReportCriteriaTypes)value; } }
    }
}
