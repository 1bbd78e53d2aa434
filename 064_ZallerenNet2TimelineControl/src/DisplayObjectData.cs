/*
 * Wraps data rows for a timeline display. Each subclass supplies header keys, matching cell
 * strings, a one-line description and a rectangle that maps minutes of the day onto a given pixel
 * width. The base class returns null lists and an empty description. Access events become a small
 * marker at one time, and timesheet entries become a bar from start to end.
 */
using System;
using System.Data;
using System.Drawing;

namespace Zalleren.Net2.Timeline.Control
{
    public abstract class DisplayObjectData
    {
        public virtual string[] GetListNames()
        {
            return null;
        }
        public virtual string[] GetListValues()
        {
            return null;
        }
        public virtual string GetDescription()
        {
            return string.Empty;
        }
    }

    public class AccessEventData : DisplayObjectData
    {
        public DataRow DataRow { get; set; }
        public short EventTypeId { get; set; }
        public int TimeMins { get; set; }
        public override string[] GetListNames()
        {
            string[] names = new string[3];
            names[0] = "TIMELINE_TIME";
            names[1] = "TIMELINE_EVENTDESC";
            names[2] = "TIMELINE_LOCATION";
            return names;
        }
        public override string[] GetListValues()
        {
            // The array has one more slot than GetListNames returns, and its last slot holds the
            // UserName column.
            string[] values = new string[4];
            values[0] = DataRow["Time"].ToString();
            values[1] = DataRow["EventDesc"].ToString();
            values[2] = DataRow["Location"].ToString();
            values[3] = DataRow["UserName"].ToString();
            return values;
        }
        public RectangleF CompareRect(int width)
        {
            // The x position is the fraction of the day scaled to the width, so half of
            // UserDay.MINUTES_IN_DAY lands at width / 2.
            float curX = (float)TimeMins / UserDay.MINUTES_IN_DAY * width;
            // The marker is centred on curX, 10 wide and 2 high, at y 8.
            return new RectangleF(curX - 5, 8, 10, 2);
        }
        public override string GetDescription()
        {
            return string.Format("{0} {1} {2}", DataRow["Time"], DataRow["EventDesc"], DataRow["Location"]);
        }
    }

    public class TimesheetData : DisplayObjectData
    {
        public DataRow DataRow;
        public PeriodDataLevel Level;
        public int CategoryId;
        public int StartMins;
        public int EndMins;
        public override string[] GetListNames()
        {
            string[] names = new string[3];
            names[0] = "TIMELINE_DATE";
            names[1] = "TIMELINE_CATEGORY";
            names[2] = "TIMELINE_ENTERED";
            return names;
        }
        public override string[] GetListValues()
        {
            string[] values = new string[4];
            values[0] = DataRow["Date"].ToString();
            // The category name is looked up through the shared static SystemConfig by CategoryId.
            values[1] = EventTimelineControl.SystemConfig.GetTimeCategoryById(CategoryId).Name;
            // A null StartTime or EndTime shows "---", which avoids casting DBNull to DateTime.
            values[2] = DataRow.IsNull("StartTime") ? "---" : ((DateTime)DataRow["StartTime"]).ToShortTimeString();
            values[3] = DataRow.IsNull("EndTime") ? "---" : ((DateTime)DataRow["EndTime"]).ToShortTimeString();            
            return values;
        }
        public override string GetDescription()
        {
            return string.Format("{0} {1} - {2}", EventTimelineControl.SystemConfig.GetTimeCategoryById(CategoryId).Name, DataRow.IsNull("StartTime") ? "---" : ((DateTime)DataRow["StartTime"]).ToShortTimeString(), DataRow.IsNull("EndTime") ? "---" : ((DateTime)DataRow["EndTime"]).ToShortTimeString());
        }

        public RectangleF CompareRect(int width)
        {
            float startX = (float)StartMins / UserDay.MINUTES_IN_DAY * width;
            float endX = (float)EndMins / UserDay.MINUTES_IN_DAY * width;
            // The bar starts at the top, is 15 high, and its width is the pixel distance between
            // the two minute values.
            return new RectangleF(startX, 0, endX - startX, 15);
        }
    }
}
