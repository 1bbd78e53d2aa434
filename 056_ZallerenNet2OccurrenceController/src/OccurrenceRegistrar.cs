/*
 * Turns client XML requests into registered interests and withdraws them again, keeping the
 * OccurrenceDistributor and the OccurrenceThrottle in step. A request is checked by DeviceInterest
 * first. An accepted request either reuses the interest already stored under its id or creates and
 * registers a new one. Its criteria are then added to that interest, and the interest is handed to
 * the throttle. The caller's per-ticket notification dictionary is also given an empty list for
 * the ticket. Every public method catches and logs exceptions and reports failure as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using log4net;

namespace Zalleren.Net2.OccurrenceController
{
    public class OccurrenceRegistrar
    {
        /// <summary>
        /// Reset to empty on each AddDeviceInterest call; holds DeviceInterest's report only when
        /// the XML was rejected.
        /// </summary>
        public string LastValidationReport { get; private set; }

        private readonly OccurrenceDistributor _distributor;
        private static readonly ILog _logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        public OccurrenceRegistrar(OccurrenceDistributor dist)
        {
            _distributor = dist;
        }

        /// <summary>
        /// Returns true only if the XML is accepted and every later step completes without an
        /// exception. opId is used only for the user-id criterion.
        /// </summary>
        public bool AddDeviceInterest(string interestXmlDoc, Dictionary<Guid, List<INet2Notify>> notifs, System.Threading.ReaderWriterLock rLock, int opId)
        {
            var result = false;

            try
            {
                LastValidationReport = "";
                var request = new DeviceInterest(Guid.Empty);

                result = request.AcceptInterestRequestXml(interestXmlDoc);
                if (!result)
                {
                    _logger.WarnFormat("Rejected interest request : {0}!", request.InterestRequestValidationReport);
                    LastValidationReport = request.InterestRequestValidationReport;
                    return false;
                }

                // Reset so that an exception in the steps below leaves the method returning false.
                result = false;
                Net2NotifyInterest interest;

                // An existing id is reused, so its criteria accumulate over requests instead of
                // being replaced.
                if (_distributor.InterestWasRegistered(request.InterestId))
                {
                    interest = _distributor.InterestWithIdentifier(request.InterestId);
                }
                else
                {
                    interest = new Net2NotifyInterest(request.InterestId);
                    _distributor.AddInterest(interest, request.UserTicket);
                }
                UpdateNet2Interest(interest, request, opId);

                // The throttle gets the interest on every successful call, including when the
                // interest was reused above.
                OccurrenceThrottle.Instance.AddInterest(interest);
                try
                {
                    if (!notifs.ContainsKey(request.UserTicket))
                    {
                        // Each lock step waits at most 20 ms; a timeout throws, which the outer
                        // catch turns into false.
                        rLock.AcquireReaderLock(20);
                        rLock.UpgradeToWriterLock(20);
                        notifs.Add(request.UserTicket, new List<INet2Notify>());
                    }
                }
                finally
                {
                    rLock.ReleaseLock();
                }

                result = true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Returns false for an unknown id. Otherwise the interest is taken out of the throttle
        /// first and then out of the distributor, and the distributor's result is returned.
        /// </summary>
        public bool RemoveDeviceInterest(Guid interestId)
        {
            var result = false;

            try
            {
                if (!_distributor.InterestWasRegistered(interestId))
                {
                    return false;
                }

                var interest = _distributor.InterestWithIdentifier(interestId);

                OccurrenceThrottle.Instance.RemoveInterest(interest);
                result = _distributor.RemoveInterest(interestId);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Delegates to the distributor, which removes every interest owned by the session and
        /// clears its post box; an exception becomes false.
        /// </summary>
        public bool RemoveClientInterest(Guid sessionGuid)
        {
            var result = false;

            try
            {
                result = _distributor.RemoveClientInterest(sessionGuid);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Adds each criterion in the request to the interest, reading values with the type that
        /// criterion uses: uint for card and serial numbers, byte for sub-address, Net2EventTypes
        /// for event type, int for user ids.
        /// </summary>
        private static void UpdateNet2Interest(Net2NotifyInterest net2Int, DeviceInterest searchRequest, int opId)
        {
            foreach (var ic in searchRequest.ListAvailableCriteria())
            {
                IEnumerable<uint> cardNos, serialNos;
                IEnumerable<byte> subAddr;
                IEnumerable<Net2EventTypes> evtTypes;
                IEnumerable<int> userIds;

                switch (ic)
                {
                    case DeviceInterestCriteria.CardNumber:
                        cardNos = searchRequest.ObtainValuesForCriterion<uint>(ic);
                        net2Int.AddCardNoSet(cardNos.ToArray());
                        break;
                    case DeviceInterestCriteria.DeviceSerialNumber:
                        serialNos = searchRequest.ObtainValuesForCriterion<uint>(ic);
                        net2Int.AddSerialNoSet(serialNos.ToArray());
                        break;
                    case DeviceInterestCriteria.SubAddress:
                        subAddr = searchRequest.ObtainValuesForCriterion<byte>(ic);
                        net2Int.AddSubAddrSet(subAddr.ToArray());
                        break;
                    case DeviceInterestCriteria.EventType:
                        evtTypes = searchRequest.ObtainValuesForCriterion<Net2EventTypes>(ic);
                        net2Int.AddEventTypeSet(evtTypes.ToArray());
                        break;
                    case DeviceInterestCriteria.KeyStatus:
                        // Only the first value counts; an empty sequence makes First throw, which
                        // reaches AddDeviceInterest's catch and returns false.
                        var keyStatuses = searchRequest.ObtainValuesForCriterion<bool>(ic);
                        net2Int.AddStatusChangedSelection(keyStatuses.First());
                        break;
                    case DeviceInterestCriteria.UserID:
                        userIds = searchRequest.ObtainValuesForCriterion<int>(ic);
                        net2Int.AddUserIdSet(userIds.ToArray(), opId);
                        break;
                }
            }
        }
    }
}
