/*
 * One report row, held as its raw string cells.
 */
using System;
using System.Collections.Generic;

namespace Zalleren.APIData.Net2
{
    public class ReportItemData
    {
        public IEnumerable<String> RawData { get; set; }
    }
}
