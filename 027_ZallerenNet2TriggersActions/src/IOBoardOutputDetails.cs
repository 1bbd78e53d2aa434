/*
 * Plain data holder for one IO board output: row and output identifiers, the board's MAC address,
 * the output index, the relay action, and a timing interval and duration. It has no logic or
 * validation.
 */
using System;

namespace Zalleren.Net2.TriggersActions
{
    class IOBoardOutputDetails
    {
        #region Constructor
        public IOBoardOutputDetails()
        {

        }
        #endregion

        #region Properties

        internal int Id { get; set; }
        internal string macAddress { get; set; }
        internal int OutputID { get; set; }
        internal int OutputIndex { get; set; }
        internal RelayActionEnum Action { get; set; }

        internal TimeIntervalEnum Interval { get; set; }
        internal Int64 Duration { get; set; }
        internal string DurationInMilliseconds { get; set; }

        
        #endregion
    }
}
