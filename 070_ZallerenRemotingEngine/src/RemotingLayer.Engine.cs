using System;
using System.Collections.Generic;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.OccurrenceController;
using Zalleren.RemotingLayer.Channel;

namespace Zalleren.Remoting.Engine
{
    public partial class RemotingLayer
    {
        /// <summary>
        /// Interval of the timer that passes queued notifications through the occurrence throttle.
        /// </summary>
        private const int OccurrenceThrottlePeriod = 500;

        public RemotingLayer()
        {
            _hostName = Environment.MachineName;
            _monitoredAcus = new Dictionary<uint, List<Guid>>();
            _clientInterest = new Dictionary<Guid, List<uint>>();
            _validAccessEvents = new Dictionary<Guid, List<INet2Notify>>();
            _eventsQueue = new Queue<Net2Notification>();

            // Interests registered through the registrar reach the distributor, which posts the
            // matching events to each client's post box for ViewServerStatus to collect.
            _notificationsPostBox = new OccurrencePostBox();
            _notificationsDistributor = new OccurrenceDistributor(_notificationsPostBox);
            _notificationsRegister = new OccurrenceRegistrar(_notificationsDistributor);
            _occurrenceThrottleTimer = new System.Threading.Timer(OccurrenceThrottleTimerEvent, null, OccurrenceThrottlePeriod, OccurrenceThrottlePeriod);
        }

        /// <summary>
        /// Called by EngineSingleton (through the IPC channel) with the engine's own permissions:
        /// creates the EngineManager and starts it. False when the start failed; the reason is in
        /// LastErrorMessage.
        /// </summary>
        public bool StartEngine(PaPermissionLevel ePerms)
        {
            try
            {
                _remoteEngineManager = new EngineManager();
                _remoteEngineManager.StartEngine(ePerms);
                _serverLastStarted = DateTime.Now;
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error("Error in RemotingLayer:StartEngine().", ex);
                LastErrorMessage = ex.Message;
            }

            return false;
        }

        /// <summary>
        /// The user wants the events of the specified acu: notes the interest (the counterpart of
        /// StopMonitoringAcu) and listens to the comms server while any acu is monitored.
        /// </summary>
        /// <param name="userTicket">This is a system assigned value - do not use local value</param>
        /// <param name="serialNo">The serial number of the acu in use</param>
        public bool MonitorAcu(Guid userTicket, uint serialNo)
        {
            bool success = false;

            try
            {
                if (!_monitoredAcus.ContainsKey(serialNo))
                {
                    _monitoredAcus.Add(serialNo, new List<Guid>());
                }

                if (!_monitoredAcus[serialNo].Contains(userTicket))
                {
                    _monitoredAcus[serialNo].Add(userTicket);
                }

                if (_notificationDelegate == null)
                {
                    _notificationDelegate = _remoteEngineManager_Net2Event;
                    _remoteEngineManager.CommsSvr.Net2NotificationEvent += _notificationDelegate;
                }

                if (!_clientInterest.ContainsKey(userTicket))
                {
                    _clientInterest.Add(userTicket, new List<uint>());
                }

                if (!_clientInterest[userTicket].Contains(serialNo))
                {
                    _clientInterest[userTicket].Add(serialNo);
                }

                if (!_validAccessEvents.ContainsKey(userTicket))
                {
                    _rwLock.AcquireWriterLock(10000);
                    try
                    {
                        _validAccessEvents.Add(userTicket, new List<INet2Notify>());
                    }
                    finally
                    {
                        _rwLock.ReleaseLock();
                    }
                }

                success = true;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }
    }
}
