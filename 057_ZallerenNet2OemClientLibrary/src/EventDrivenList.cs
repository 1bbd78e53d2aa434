/*
 * Tracks items in a list and tells ClientHeartBeat to switch event monitoring on for the given
 * instance on every add, and off once a removal leaves the list empty.
 */
using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
    public class EventDrivenList<T>
    {
#region Class members and constructor

        private readonly List<T> _evtDriven;

        public EventDrivenList()
        {
            _evtDriven = new List<T>();
        }

        public void Add(T item, string instanceId)
        {
            _evtDriven.Add(item);
            ClientHeartBeat.ChangeEventMonitoring(instanceId, true);
        }

        public void Remove(T item, string instanceId)
        {
            _evtDriven.Remove(item);

            // The check also runs when the item was not in the list.
            if (_evtDriven.Count <= 0)
            {
                ClientHeartBeat.ChangeEventMonitoring(instanceId, false);
            }
        }

#endregion
    }
}
