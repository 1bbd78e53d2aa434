/*
 * Pairs an SQL text with its DataSet result and reads the first table's first cell as an integer
 * event ID, returning 0 when that cell is absent, null or not an integer.
 */
using System;

namespace Zalleren.Net2.OccurrenceController
{
    // ReSharper disable once UnusedType.Global
    public class EventDbEntry : IDisposable {
        public string EventSqlText { get; private set; }
        public System.Data.DataSet EventResultSet { get; private set; }
        
        public EventDbEntry(string evtSql, System.Data.DataSet evtResult) {
            EventSqlText = evtSql;
            EventResultSet = evtResult;
        }

        /// <summary>
        /// Example: a first cell holding 42 returns 42, while "42.5" fails int.TryParse and returns
        /// 0.
        /// </summary>
        public int ExtractEventID() {
            if (EventResultSet == null) 
                return 0;
            if(EventResultSet.Tables.Count==0) 
                return 0;
            if (EventResultSet.Tables[0].Columns.Count == 0) 
                return 0;
            System.Data.DataTableReader tblRdr = new System.Data.DataTableReader(EventResultSet.Tables[0]);
            if (!tblRdr.Read() || tblRdr.IsDBNull(0))
            {
                tblRdr.Dispose();
                return 0;
            }
            // Converting to text first lets numeric and string columns parse the same way.
            string strEvtID = tblRdr.GetValue(0).ToString();
            tblRdr.Dispose();
            if (!int.TryParse(strEvtID, out var result))
                return 0;
            return result;
        }

        public void Dispose() {
            // Releases the DataSet that this entry holds.
            EventResultSet?.Dispose();
        }
    }
}
