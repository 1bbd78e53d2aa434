/*
 * Wraps one IndividualReaderAreasSet and turns its two tables into lookup dictionaries: reader
 * areas keyed by AreaID, each wrapped in a ReaderAreaView, and timezone names keyed by TimezoneID.
 * Both data-source properties hand out the same set object, typed or as a plain DataSet, so
 * changes made through either show up in dictionaries built afterwards.
 */
using System.Collections.Generic;
using System.Data;

namespace Zalleren.Net2.OemClientLibrary
{
    /// <summary>
    /// The reader areas of a user with the timezone of each, and the timezones to choose from.
    /// </summary>
    internal class IndividualReaderAreas : IIndividualReaderAreas, IInternalSet
    {
        private readonly IndividualReaderAreasSet _readerAreasSet;

        public IndividualReaderAreas(IndividualReaderAreasSet newSet)
        {
            _readerAreasSet = newSet;
        }

        public IndividualReaderAreasSet IndividualReaderAreasDataSource
        {
            get { return _readerAreasSet; }
        }

        /// <summary>
        /// Builds a fresh dictionary on each call; a repeated AreaID makes Add throw, and an empty
        /// table gives an empty dictionary.
        /// </summary>
        public Dictionary<int, IReaderAreaView> IndividualReaderAreasDictionary()
        {
            var areas = new Dictionary<int, IReaderAreaView>();
            foreach (IndividualReaderAreasSet.IndividualReaderAreasRow row in _readerAreasSet.IndividualReaderAreas.Rows)
            {
                areas.Add(row.AreaID, new ReaderAreaView(row));
            }
            return areas;
        }

        public Dictionary<int, string> TimezonesDictionary()
        {
            var timezones = new Dictionary<int, string>();
            foreach (IndividualReaderAreasSet.TimezonesRow row in _readerAreasSet.Timezones.Rows)
            {
                timezones.Add(row.TimezoneID, row.Name);
            }
            return timezones;
        }

        public DataSet InternalDataSource
        {
            get { return _readerAreasSet; }
        }
    }
}
