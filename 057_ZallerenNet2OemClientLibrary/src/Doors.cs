using Zalleren.Net2.OemClientLibrary.DoorEvents;
using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace Zalleren.Net2.OemClientLibrary
{
    /// <summary>
    /// Read-only snapshot of one door row, copied when constructed so later changes to the row are
    /// not seen.
    /// </summary>
    internal class DoorView : IDoorView
    {
        public int Id { get; private set; }
        public int Address { get; private set; }
        public string Name { get; private set; }
        public int DoorOpenTime { get; private set; }
        public int DoorType { get; private set; }
        public int StatusFlag { get; private set; }
        public int DoorGroupId { get; private set; }

        public DoorView(DoorsSet.DoorRow thisDoor)
        {
            Id = thisDoor.ID;
            Name = thisDoor.Name;
            DoorOpenTime = thisDoor.DoorOpenTime;
            Address = thisDoor.Address;
            // Type is stored as text; a null or empty value gives 0, and non-numeric text makes
            // Convert.ToInt32 throw.
            DoorType = (!thisDoor.IsTypeNull() && thisDoor.Type.Length > 0) ? Convert.ToInt32(thisDoor.Type) : 0;
            StatusFlag = thisDoor.StatusFlag;
            DoorGroupId = thisDoor.DoorGroupId;
        }
    }
    /// <summary>
    /// Wraps a DoorsSet; both properties hand out the same set instance, so callers share and can
    /// alter it.
    /// </summary>
    internal class Doors : IDoors, IInternalSet
    {
        private DoorsSet _doorDataSet; 
        
        public Doors(DoorsSet newSet)
        {
            _doorDataSet = newSet;
        }

        /// <summary>
        /// Get a <see cref="DoorsSet"/> containg all <see cref="DoorsSet.DoorRow">Doors</see> available.
        /// </summary>
        public DoorsSet DoorsDataSource
        {
            get
            {
                return _doorDataSet;
            }
        }

        /// <summary>
        /// Returns a Dictionary that maps the Door Address to the Door Name for each Door.
        /// </summary>
        /// <returns>Dictionary with Door Address mapped to Door Name.</returns>
        [Obsolete]
        public Dictionary<int, string> DoorsDictionary()
        {
            var doorNames = new Dictionary<int, string>();
            // Dictionary.Add throws ArgumentException if two doors share an address, so duplicate
            // addresses fail the whole call.
            foreach(DoorsSet.DoorRow door in _doorDataSet.Door.Rows)
            {
                doorNames.Add(door.Address, door.Name);
            }

            return doorNames;
        }

        /// <summary>
        /// Returns a list that contains the info for each Door.
        /// </summary>
        /// <returns>A list that contains all the doors.</returns>
        public List<IDoorView> DoorsList()
        {
            // Rows are copied into an array first; the list keeps the set's row order and is empty
            // when there are no doors.
            var doorViews = new IDoorView[_doorDataSet.Door.Rows.Count];
            for (var count = 0; count < _doorDataSet.Door.Rows.Count; count++)
            {
                // Cast assumes every row in the Door table is a DoorRow from the typed DoorsSet.
                doorViews[count] = new DoorView((DoorsSet.DoorRow)_doorDataSet.Door.Rows[count]);
            }

            return new List<IDoorView>(doorViews);
        }

        public System.Data.DataSet InternalDataSource
        {
            get { return _doorDataSet; }
        }

    }
}
