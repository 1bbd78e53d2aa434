using System;
using System.Collections.Generic;

using Zalleren.Net2.OemServerLibrary.Remoting;
using System.Data;

using Zalleren.Net2.OemClientLibrary.Remoting;

namespace Zalleren.Net2.OemClientLibrary
{
    #region TimeZones Class

    /// <summary>
    /// Provides access to the timezone definitions held in Net2 Server.
    /// </summary>
    /// <remarks>
    /// For sample code relating to this object, <see cref="Timezones.Sample"/>.
    /// </remarks>
    /// 
    /// <example>
    /// <b><u name="#Sample">Sample</u> :</b><br/>
    /// The following VisualBasic code example shows how to use the UpdateTimezones() function.
    /// <code>
    /// Public Sub TimezonesSample(ByRef net2 As NetServer)
    ///    Dim timezones As Dictionary(Of Integer, String), currentTimezone As KeyValuePair(Of Integer, String), timeslots As Dictionary(Of Integer, ITimeslot), currentTimeslot As KeyValuePair(Of Integer, ITimeslot)
    ///    timezones = net2.Timezones.TimezonesDictionary()
    ///    Console.WriteLine("Timezone Dictionary")
    ///    For Each currentTimezone In timezones
    ///        Console.WriteLine(("   Timezone ID: " + currentTimezone.Key.ToString()))
    ///        Console.WriteLine(("       Timezone Name: " + currentTimezone.Value))
    ///    Next
    ///    timeslots = net2.Timezones.TimeslotsDictionary()
    ///    Console.WriteLine("Time Slot Dictionary")
    ///    For Each currentTimeslot In timeslots
    ///        Console.WriteLine(("   Timeslot ID: " + currentTimeslot.Key.ToString()))
    ///        Console.WriteLine(("       Timeslot Start Time: " + currentTimeslot.Value.StartTime.ToShortTimeString()))
    ///        Console.WriteLine(("       Timeslot End Time: " + currentTimeslot.Value.EndTime.ToShortTimeString()))
    ///    Next
    /// End Sub
    /// </code>
    /// </example>
    internal class Timezones : IInternalSet, ITimezones
    {

        #region Timezones methods

        /// <summary>
        /// Creates an iterable dictionary of light-weight timezone definition objects from the current Timezone Definitions.
        /// </summary> 
        /// <returns><b>Dictionary</b> - The current timezone definitions.</returns>
        /// <remarks><para>This dictionary is not updated when the values held on the Server change. It must be regenerated.</para>
        /// <para>This function requires a connection to a Net2 Server.</para></remarks>
        /// <seealso cref="Timezones.Sample"/>
        public Dictionary<int, string> TimezonesDictionary()
        {

            // A fresh dictionary on every call, so callers can change it freely without touching
            // the data set; it is a snapshot and must be rebuilt to see later loads.
            Dictionary<int, string> timezones = new Dictionary<int, string>();

            TimezonesSet.TimezonesRow timezone;

            // Add each row in the dataset to the dictionary.
            foreach (TimezonesSet.TimezonesRow tempLoopVar_timezone in _timezones.Timezones.Rows)
            {
                timezone = tempLoopVar_timezone;
                // Dictionary.Add throws ArgumentException on a repeated key, so two rows sharing a
                // TimezoneID stop the whole build; nothing is returned for a partial set.
                timezones.Add(timezone.TimezoneID, timezone.Name);
            }

            // An empty Timezones table gives an empty dictionary, not null.
            return timezones;

        }

        /// <summary>
        /// Creates an iterable dictionary of light-weight timeslot objects from the current timezone definitions.
        /// </summary>
        /// <returns><b>Dictionary</b> - The current timeslot definitions.</returns>
        /// <remarks>
        /// <para>This dictionary is not updated when the values held on the Server change. It must be regenerated.</para>
        /// <para>This function requires a connection to a Net2 Server.</para></remarks>
        /// <seealso cref="Timezones.Sample"/>
        public Dictionary<int, ITimeslot> TimeslotsDictionary()
        {

            Dictionary<int, ITimeslot> timeslots = new Dictionary<int, ITimeslot>();

            Timeslot timeslot;

            TimezonesSet.TimeslotsRow timeslotRow;

            // Add each row from the dataset to the dictionary.
            foreach (TimezonesSet.TimeslotsRow tempLoopVar_timeslotRow in _timezones.Timeslots.Rows)
            {
                timeslotRow = tempLoopVar_timeslotRow;
                // Each entry wraps the live row, so its values come from the data set held here
                // rather than from the server.
                timeslot = new Timeslot(timeslotRow);
                // Keyed by SlotID alone. A second row with the same SlotID throws
                // ArgumentException rather than overwriting, so SlotID must be unique across the
                // whole table, not just within one timezone.
                timeslots.Add(timeslotRow.SlotID, timeslot);
            }

            // An empty Timeslots table gives an empty dictionary, not null.
            return timeslots;

        }

        #endregion

        private TimezonesSet _timezones;

        #region IInternalSets

        /// <summary>
        /// Initiates the class with a new set of Timezones.
        /// </summary>
        /// <param name="newSet">The NET2 Timezones DataSet.</param>
        public Timezones(TimezonesSet newSet)
        {
            // The set is held by reference and not copied, so changes made to it later show up in
            // the next dictionary built from it.
            _timezones = newSet;
        }

        /// <summary>
        /// Returns the TimezonesDataSource.
        /// </summary>
        public TimezonesSet TimezonesDataSource
        {
            get
            {
                return _timezones;
            }
        }

        public DataSet InternalDataSource
        {
            get
            {
                // Exposes the same instance as TimezonesDataSource, typed as the base DataSet for
                // IInternalSet callers.
                return _timezones;
            }
        }

        #endregion

    }

    #endregion

}
