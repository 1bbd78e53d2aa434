/*
 * Wraps one row of the individual reader areas set as a read-only view, copying the area ID, area
 * name and selected timezone ID once when it is built.
 */
namespace Zalleren.Net2.OemClientLibrary
{
    internal class ReaderAreaView : IReaderAreaView
    {
        private readonly int _areaId;
        private string _areaName;
        private int _timezoneId;


        /// <summary>
        /// The row's values are copied into fields here, so later changes to the row do not show up
        /// in this view.
        /// </summary>
        public ReaderAreaView(IndividualReaderAreasSet.IndividualReaderAreasRow thisRow)
        {
            _areaId = thisRow.AreaID;
            _areaName = thisRow.AreaName;
            _timezoneId = thisRow.SelectedTimezoneID;
        }

        public int AreaId
        {
            get { return _areaId; }
        }

        public string ReaderAreaName
        {
            get { return _areaName; }
        }

        public int TimezoneId
        {
            get { return _timezoneId; }
        }

    }
}
