/*
 * Holds one subscriber's filter for device notifications, identified by a Guid. Callers build the
 * filter by adding serial numbers, sub-addresses, event types, a status-changed flag and card
 * numbers, given directly or looked up from user IDs through a stored procedure. Each kind of
 * criterion goes into its own set, and repeated calls add to the same set. OccurrenceExists then
 * checks an incoming INet2Notify against every set, or passes everything once AddAllCriteria has
 * been called. Equality depends only on InterestId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using log4net;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.OccurrenceController {
    // ReSharper disable once UnusedType.Global
    public class Net2NotifyInterest : IEquatable<Net2NotifyInterest> {
        static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Each criterion set stays null until its Add method is first called; OccurrenceExists
        /// passes the sets to OccurrenceInterest.PredicateTest as they stand.
        /// </summary>
        HashSet<uint> _serialNoSet;
        HashSet<byte> _subAddr;
        HashSet<Net2EventTypes> _eventTypeSet;
        HashSet<uint> _cardNos;
        HashSet<bool> _statusChanged;
        public Guid InterestId { get; private set; }
        /// <summary>
        /// Once true, OccurrenceExists returns true for every notification without consulting the
        /// sets; nothing here sets it back to false.
        /// </summary>
        public bool Unfiltered { get; private set; }
        
        public Net2NotifyInterest(Guid intstId) {
            InterestId = intstId;
            Unfiltered = false;
        }

        public void AddSerialNoSet(uint[] serialNos) {
            if (_serialNoSet == null)
            {
                _serialNoSet = new HashSet<uint>();
            }
            OccurrenceInterest.PopulateSet(_serialNoSet, serialNos);
            _logger.Info("Added serial no set to occurence monitoring");
        }

        public void AddSubAddrSet(byte[] subAddrs) {
            if (_subAddr == null)
            {
                _subAddr = new HashSet<byte>();
            }
            OccurrenceInterest.PopulateSet(_subAddr, subAddrs);
            _logger.Info("Added sub address set to occurence monitoring");
        }
        
        public void AddEventTypeSet(Net2EventTypes[] eventTypeIds) {
            if (_eventTypeSet == null)
            {
                _eventTypeSet = new HashSet<Net2EventTypes>();
            }
            OccurrenceInterest.PopulateSet( _eventTypeSet, eventTypeIds);
            _logger.Info("Added event type set to occurence monitoring");
        }

        public void AddCardNoSet(uint[] CardNos)
        {
            if (_cardNos == null)
            {
                _cardNos = new HashSet<uint>();
            }
            OccurrenceInterest.PopulateSet(_cardNos, CardNos);
            _logger.Info("Added CardNo set to occurence monitoring");
        }

        public void AddUserIdSet(int[] UserIds, int opId) {
            // User IDs are sent as one comma-separated string, so {3, 17} becomes "3,17". The
            // procedure's first table must have an int CardNo column, whose values are cast to
            // uint and merged into the card number set.
            string UserIDs = string.Join(",", UserIds.Select(c => c.ToString()).ToArray());
            System.Data.SqlClient.SqlParameter[] cmdParams = new System.Data.SqlClient.SqlParameter[]{
                new System.Data.SqlClient.SqlParameter("@UserIds", System.Data.SqlDbType.VarChar){ Value = UserIDs},
                new System.Data.SqlClient.SqlParameter("@opId", System.Data.SqlDbType.Int) { Value = opId}
            };
            System.Data.DataSet cSet = DataProvider.GetDataSet("PrcGetCardNosFromUserIds", cmdParams);
            uint[] CardIds = cSet.Tables[0].AsEnumerable().Select(r => (uint)r.Field<int>("CardNo")).ToArray();
            // Add to card No set
            AddCardNoSet(CardIds);
            cSet.Dispose();
        }
        
        public void AddStatusChangedSelection(bool statusChangedState) {
            // A HashSet<bool> holds at most two values, so calling this once with true and once
            // with false keeps both.
            if (_statusChanged == null) { _statusChanged = new HashSet<bool>(); }
            OccurrenceInterest.PopulateSet(_statusChanged, new[] {statusChangedState});
        }

        public void AddAllCriteria()
        {
            Unfiltered = true;
        }
        
        
        public bool OccurrenceExists(INet2Notify nextNotify)
        {
            if (Unfiltered)
            {
                return true;
            }

            // All five tests must pass. The notification's event type integer is cast to
            // Net2EventTypes before it is tested against the event type set.
            if (OccurrenceInterest.PredicateTest(_serialNoSet, nextNotify.Addrs)
                && OccurrenceInterest.PredicateTest(_cardNos, nextNotify.CardNumber)
                && OccurrenceInterest.PredicateTest(_eventTypeSet, (Net2EventTypes)nextNotify.EventTypeAsInt)
                && OccurrenceInterest.PredicateTest(_subAddr, nextNotify.SubAddrs)
                && OccurrenceInterest.PredicateTest(_statusChanged, nextNotify.AcuStatusChanged))
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Two interests are equal when their InterestId values match, whatever criteria each
        /// holds.
        /// </summary>
        public bool Equals(Net2NotifyInterest other)
        {
            // If parameter is null, return false.
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            // Check whether the interest ids are equal.
            return other.InterestId == InterestId;
        }
    }
}
