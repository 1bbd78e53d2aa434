/*
 * Report rows typed as a sequence of string sequences, so an instance can be assigned to
 * Report.ReportItems; it also carries a SprocName string and an integer DateRange.
 */
using System;
using System.Collections.Generic;

namespace Zalleren.APIData.Net2
{
    public class ReportItems : IEnumerable<IEnumerable<string>>
    {
        public string SprocName { get; set; }
        public Int32 DateRange { get; set; }

        public IEnumerator<IEnumerable<string>> GetEnumerator()
        {
            throw new NotImplementedException();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
