/*
 * Wraps a ReportTypes value, and Id reads and writes that same value as an integer.
 */
using System;

namespace Zalleren.APIData.Net2
{
    public class ReportType
    {
        public ReportTypes Name { get; set; }

        public Int32 Id { get { return (Int32)Name; } set { Name = (ReportTypes)value; } }
    }
}
