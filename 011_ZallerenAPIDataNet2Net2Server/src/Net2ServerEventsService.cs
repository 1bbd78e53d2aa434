/*
 * Reads Net2 event data and acknowledges alarms. Read methods put their arguments into parameter
 * dictionaries and run named queries from Events through the injected ISqlClient, all sharing the
 * cancellation token given at construction. The acknowledge methods share a sequence: take the
 * current user id, look up that operator's user name, write an OPERATOR_EVENT record, and link the
 * acknowledged event ids to it with UpdateLinkedEvent using that name. Around that linking they
 * queue fire-panel door actions through ActionsManager and silence alarms through DoorManager.
 * They run inside Task.Run, and most failures reach the caller as DataServiceException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.APIData.Net2.Net2Server.MappingProfiles;
using Zalleren.APIData.Net2.Net2Server.Sql;
using Zalleren.APIData.Net2.Services;
using Zalleren.Data.SqlClient;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.Core;
using Zalleren.Net2.Language;
using Zalleren.Net2.Utils;

namespace Zalleren.APIData.Net2.Net2Server
{
    public class Net2ServerEventsService : IEventsServiceLocal, IEventsService, IEventsQueryService, IEventWriterService
    {
        private readonly CancellationToken _abortToken;
        private readonly ISqlClient _sqlClient;
        private readonly ICurrentPrincipalService _currentPrincipal;

        /// <summary>
        /// The single abort token is reused by every query this instance runs, so cancelling it
        /// affects all pending and later calls, not just one.
        /// </summary>
        public Net2ServerEventsService(ISqlClient sqlClient, CancellationToken abortToken,
            ICurrentPrincipalService currentPrincipal)
        {
            _abortToken = abortToken;
            _sqlClient = sqlClient;
            _currentPrincipal = currentPrincipal;
        }

        public async Task<IEnumerable<Event>> GetEventsAsync()
        {
            return await _sqlClient.GetCollectionAsync<Event>(Events.GetStandardEvents, _abortToken);
        }

        public async Task<IEnumerable<Event>> GetEventsNewerThanAsync(string dateTime)
        {
            var data = new Dictionary<string, object>
            {
                {"@Date", dateTime}
            };
            return await _sqlClient.GetCollectionAsync<Event>(Events.GetUnfilteredEventsNewerThan, data, _abortToken);
        }

        public async Task<IEnumerable<Event>> GetFilteredEventsAsync(string searchTerm)
        {
            // A plain search term becomes a non-exact phrase match and goes through the same
            // filter-to-SQL path as a full EventFilter.
            var filter = new EventFilter {SearchExactMatch = false, SearchPhrase = searchTerm};
            return await GetFilteredEventsAsync(filter);
        }

        public async Task<IEnumerable<Event>> GetFilteredEventsAsync(EventFilter filter)
        {
            // The filter produces both the SQL text and its parameters, so this overload adds no
            // parameters of its own.
            var query = filter.ToSqlQuery();

            return await _sqlClient.GetCollectionAsync<Event>(query.Sql, query.Parameters, _abortToken);
        }

        public async Task<IEnumerable<Event>> GetLatestUnknownTokenAccessEventsAsync(int maxNum)
        {
            var data = new Dictionary<string, object>
            {
                {"@MaxNum", maxNum}
            };

            return await _sqlClient.GetCollectionAsync<Event>(Events.GetLatestUnknownTokens, data, _abortToken);
        }

        public async Task<IEnumerable<SystemEventTypes>> GetSystemEventTypesAsync()
        {
            return await _sqlClient.GetCollectionAsync<SystemEventTypes>(Events.GetEventTypes, _abortToken);
        }

        public async Task<IEnumerable<SystemEventSubTypes>> GetSystemEventSubTypesAsync()
        {
            return await _sqlClient.GetCollectionAsync<SystemEventSubTypes>(Events.GetEventSubTypes, _abortToken);
        }

        /// <summary>
        /// Writes synchronously through EventManager with the local clock time and hands back an
        /// already completed task, so awaiting it adds no asynchrony.
        /// </summary>
        public Task AddNewSystemEvent(int userId, SystemEventTypes eventType, SystemEventSubTypes subEventType,
            string eventDetail)
        {
            EventManager.AddEventRecord((int) eventType, (int) subEventType, userId, DateTime.Now, eventDetail);
            return Task.CompletedTask;
        }

        public async Task<IEnumerable<EventLocal>> GetFullEventsLocalAsync(int maxRows)
        {
            var data = new Dictionary<string, object>
            {
                {"@MaxRows", maxRows},
                {"@WhereClause", string.Empty}
            };
            return await _sqlClient.GetCollectionAsync<EventLocal>(Events.GetEventsWhere, data, _abortToken);
        }

        public async Task<IEnumerable<EventLocal>> GetFullEventsWhereLocalAsync(int maxRows, 
            string where, string orderBy)
        {
            var data = new Dictionary<string, object>
            {
                {"@MaxRows", maxRows},
                {"@WhereClause", where},
                {"@OrderBy", orderBy}
            };
            return await _sqlClient.GetCollectionAsync<EventLocal>(Events.GetEventsWhere, data, _abortToken);
        }

        /// <summary>
        /// Acknowledges every unacknowledged alarm at once, closing fire doors on each controller
        /// seen and silencing fire alarms across all affected controllers in one call.
        /// </summary>
        public Task AcknowledgeAllAlarms()
        {
            // Runs on the thread pool because the EventManager and DoorManager calls are
            // synchronous. The caller only sees the returned task, and it never carries
            // the UpdateLinkedEvent result.
            return Task.Run(async () =>
            {
                var userId = _currentPrincipal.GetUserId();
                var result = (string) await _sqlClient.ExecuteScalarAsync(Operators.GetOperatorUserName, 
                    new Dictionary<string, object> {{"@UserID", userId}}, _abortToken);
                //Get all alarms
                //Mark them as ack
                //Create an event
                var eventsIds = new List<int>();
                var doorAddrs = new List<uint>();
                var alarms = new List<uint>();
                
                try
                {
                    var listOfData = EventManager.GetUnacknowledgeAlarmEventsWithSerialNo().Tables[0];

                    // The operator event is written before the row count is checked, so it already
                    // exists when the empty case throws.
                    var eventId = EventManager.WriteEvent(userId.Value,
                        Net2EventTypes.OPERATOR_EVENT, Net2EventSubTypes.oTHER, -1, -1, -1, -1, "", -1);

                    // For rows (ID 5, addr 10, FIREALARM), (ID 6, addr 10, other) and (ID 7, null,
                    // FIREALARM), the loop yields event ids [5,6,7], door addresses [10,0] and
                    // alarm addresses [10].
                    if (listOfData.Rows.Count > 0)
                    {
                        foreach (DataRow row in listOfData.Rows)
                        {
                            eventsIds.Add(Convert.ToInt32(row[Fields.ID]));

                            // A null controller address becomes 0 here, and unlike the alarm list
                            // below, 0 is kept in the door list.
                            var acuAddr = row[Fields.AcuAddr] == DBNull.Value ? 0 : Convert.ToUInt32(row[Fields.AcuAddr]);
                            if (!doorAddrs.Exists(x => x == acuAddr))
                                doorAddrs.Add(acuAddr);
                            
                            // Only fire-alarm rows go on to the silence list; other subtypes stop
                            // after their door address is recorded.
                            if (Convert.ToInt32(row[Fields.EvSubtype]) != (int) Net2EventSubTypes.FIREALARM) continue;
                            
                            var alarmAcuAddr = row[Fields.AcuAddr] == DBNull.Value ? 0 : Convert.ToUInt32(row[Fields.AcuAddr]);
                    
                            // Fire alarms without a controller address are linked and get door
                            // actions but are left out of the silence call.
                            if (alarmAcuAddr == 0) continue;
                    
                            if (!alarms.Exists(x => x == alarmAcuAddr))
                                alarms.Add(Convert.ToUInt32(row[Fields.AcuAddr]));        
                        }
                        
                        foreach (var addr in doorAddrs)
                        {
                            CloseFireDoors(addr);
                        }
                        
                        if (alarms.Count > 0)
                            SilenceAlarm(alarms.ToArray());

                        return EventManager.UpdateLinkedEvent(result, eventId, eventsIds);
                    }
                    // This exception is thrown inside the try, so the general catch below wraps it
                    // into DataServiceException like any other failure.
                    throw new DataServiceDataNotFoundException();
                }
                catch (Exception e)
                {
                    throw new DataServiceException(e.Message);
                }
            });
        }

        /// <summary>
        /// Acknowledges all unacknowledged alarms for one controller address. With events {12:
        /// FIREALARM, 13: other}, ids [12,13] are linked, the address is silenced and its doors are
        /// closed.
        /// </summary>
        public Task AcknowledgeAlarms(int Address)
        {
            return Task.Run(async () =>
            {
                var userId = _currentPrincipal.GetUserId();
                var result = (string) await _sqlClient.ExecuteScalarAsync(Operators.GetOperatorUserName, 
                    new Dictionary<string, object> {{"@UserID", userId.Value}}, _abortToken);

                try
                {
                    var eventIds = new List<int>();
                    var silence = false;
                    var closeFireDoors = false;
                    var mappings = new uint[0];
                    // Each pair holds an event id as Key and its subtype value as Value.
                    var events = EventManager.GetUnacknowledgedAlarmEvents(Address);
                    if (events.Count > 0)
                    {
                        var eventId = EventManager.WriteEvent(userId.Value,
                            Net2EventTypes.OPERATOR_EVENT, Net2EventSubTypes.oTHER, -1, -1, -1, -1, "", -1);

                        foreach (var pair in events)
                        {
                            // Set for every event, so whenever any alarm exists the fire-door
                            // action is queued for this address.
                            closeFireDoors = true;
                            eventIds.Add(pair.Key);

                            if (pair.Value != (int) Net2EventSubTypes.FIREALARM) continue;
                            
                            // Only the first fire alarm sets the silence flag; later ones add
                            // nothing further.
                            if (mappings.Length == 0)
                            {
                                mappings = new uint[1];
                                mappings[0] = (uint) pair.Key;
                                silence = true;
                            }
                        }

                        if (silence)
                        {
                            // Silencing targets the address passed in, not the event ids collected
                            // in the loop.
                            SilenceAlarm(new []{ Convert.ToUInt32(Address)});
                        }

                        if (closeFireDoors)
                        {
                            CloseFireDoors((uint) Address);
                        }
                        
                        EventManager.UpdateLinkedEvent(result, eventId, eventIds);
                    }
                    else
                    {
                        throw new DataServiceDataNotFoundException();
                    }
                }
                catch (DataServiceDataNotFoundException e)
                {
                    throw e;
                }
                catch (Exception e)
                {
                    throw new DataServiceException(e.Message);
                }
            });
        }

        /// <summary>
        /// Acknowledges a single event by id, then silences its controller only once no other
        /// unacknowledged alarms remain there.
        /// </summary>
        public Task AcknowledgeAlarm(int EventID)
        {
            return Task.Run(async () =>
            {
                var userId = _currentPrincipal.GetUserId();
                var result = (string) await _sqlClient.ExecuteScalarAsync(Operators.GetOperatorUserName, 
                    new Dictionary<string, object> {{"@UserID", userId.Value}}, _abortToken);

                try
                {
                    using (var set = DataProvider.GetDataSet(
                        $"SELECT * FROM s#___Everyone.v_AuditReport where _ID = {EventID}"))
                    {
                        // No matching audit row means the id is unknown; that exception passes
                        // through the not-found catch unchanged.
                        if (set.Tables[0].Rows.Count <= 0)
                            throw new DataServiceDataNotFoundException();

                        // The value read from the _SubType column is cast to Net2EventTypes and
                        // later compared as an integer with the FIREALARM subtype value.
                        var eventType = (Net2EventTypes) Convert.ToInt32(set.Tables[0].Rows[0][Fields._SubType]);
                        var doorAddr = Convert.ToUInt32(set.Tables[0].Rows[0][Fields.AcuAddr]);

                        // Events with controller address 0 are acknowledged and linked, then
                        // return without closing doors or silencing anything.
                        if (doorAddr == 0)
                        {
                            var zeroAddrEventId = EventManager.WriteEvent(userId.Value,
                                Net2EventTypes.OPERATOR_EVENT, Net2EventSubTypes.oTHER, -1, -1, -1, -1, "", -1);
                            EventManager.UpdateLinkedEvent(result, zeroAddrEventId, new List<int> {EventID});
                            return;
                        }

                        // Non-zero addresses get their operator event only after the zero-address
                        // branch, so every path writes exactly one.
                        var eventId = EventManager.WriteEvent(userId.Value,
                            Net2EventTypes.OPERATOR_EVENT, Net2EventSubTypes.oTHER, -1, -1, -1, -1, "", -1);

                        if ((int) eventType == (int) Net2EventSubTypes.FIREALARM)
                        {
                            CloseFireDoors(doorAddr);
                        }

                        var eventIds = new List<int> {EventID};
                        EventManager.UpdateLinkedEvent(result, eventId, eventIds);

                        // Runs after UpdateLinkedEvent, so this check sees the state after this
                        // acknowledgment was linked; any alarm still left keeps the controller
                        // unsilenced.
                        var events = EventManager.GetUnacknowledgedAlarmEvents((int) doorAddr);

                        if (events.Count == 0)
                        {
                            SilenceAlarm(new []{doorAddr});
                        }
                    }
                }
                catch (DataServiceDataNotFoundException e)
                {
                    throw e;
                }
                catch (Exception e)
                {
                    throw new DataServiceException(e.Message);
                }
            });
        }

        public async Task<EventLocal> GetUnacknowledgedAlarm(int eventId)
        {
            try
            {
                var data = new Dictionary<string, object>
                {
                    {"@doorAddress", 1},
                    {"@eventId", eventId}
                };
                
                // GetSingleAsync signals no matching row with KeyNotFoundException, which is
                // translated to the service's not-found exception.
                return await _sqlClient.GetSingleAsync<EventLocal>(Events.GetUnacknowledgedAlarmByEventID, data, _abortToken);
            }
            catch (KeyNotFoundException)
            {
                throw new DataServiceDataNotFoundException();
            }
        }

        /// <summary>
        /// Returns at most maxRows unacknowledged alarms across all controllers, with no address
        /// filter.
        /// </summary>
        public async Task<IEnumerable<EventLocal>> GetUnacknowledgedAlarms(int maxRows)
        {
            var data = new Dictionary<string, object>
            {
                {"@MaxRows", maxRows}
            };

            return await _sqlClient.GetCollectionAsync<EventLocal>(Events.GetUnacknowledgedAlarms, data, _abortToken);
        }

        /// <summary>
        /// Same row limit as the overload above, but restricted to alarms whose door address
        /// matches the given value.
        /// </summary>
        public async Task<IEnumerable<EventLocal>> GetUnacknowledgedAlarms(int maxRows, int address)
        {
            var data = new Dictionary<string, object>
            {
                {"@MaxRows", maxRows},
                {"@doorAddress", address}
            };

            return await _sqlClient.GetCollectionAsync<EventLocal>(Events.GetUnacknowledgedAlarmsByAddress, data, _abortToken);
        }

        /// <summary>
        /// Queues one fire-panel action at the highest priority for a single controller, with
        /// DeleteCurrent set. A fresh ActionsManager is created for each call.
        /// </summary>
        private void CloseFireDoors(uint Address)
        {
            var am = new ActionsManager();
            var action = new Net2Action
            {
                ActionType = ActionTypeEnum.FirePanel,
                ActionPriority = ActionPriorityEnum.HighestPriority,
                DeleteCurrent = true,
                AcuAddr = new List<uint> {Address}
            };
            am.AddAction(action);
        }

        /// <summary>
        /// Returns DoorManager's result for the given addresses; any exception it throws is caught
        /// and the result stays false.
        /// </summary>
        private bool SilenceAlarm(uint[] serialNos)
        {
            var alarmSilenced = false;
            try
            {
                alarmSilenced = DoorManager.SilenceAlarm(serialNos);
            }
            catch (Exception)
            {
            }

            return alarmSilenced;
        }
    }
}
