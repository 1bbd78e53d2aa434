using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using log4net;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Multizone alarm partitions. The comms server commands ADDPARTITIONS and DELETEPARTITIONS
    /// name partitions (each //Net2/Partition node holds a partition number); a multizone login
    /// event is a partition arm or disarm when its sub address is a known partition. The source
    /// gives only these calls; the rules here are worked out from them.
    /// </summary>
    internal class PartitionManagement
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly HashSet<int> _partitions = new HashSet<int>();
        private static readonly object _lock = new object();

        private readonly Net2Event _net2Event;

        public PartitionManagement(Net2Event net2Event)
        {
            _net2Event = net2Event;
        }

        /// <summary>The partition named by the event.</summary>
        public int Partition
        {
            get { return _net2Event.SubAddrs; }
        }

        /// <summary>True when the event's partition is a known partition.</summary>
        public bool Verification()
        {
            lock (_lock)
            {
                return _partitions.Contains(Partition);
            }
        }

        public static void AddPartitions(XmlDocument doc)
        {
            foreach (int partition in ReadPartitions(doc))
            {
                lock (_lock)
                {
                    _partitions.Add(partition);
                }
                _logger.InfoFormat("Partition {0} added", partition);
            }
        }

        public static void DeletePartitions(XmlDocument doc)
        {
            foreach (int partition in ReadPartitions(doc))
            {
                lock (_lock)
                {
                    _partitions.Remove(partition);
                }
                _logger.InfoFormat("Partition {0} deleted", partition);
            }
        }

        private static IEnumerable<int> ReadPartitions(XmlDocument doc)
        {
            foreach (XmlNode node in doc.SelectNodes("//Net2/Partition"))
            {
                yield return int.Parse(node.InnerText);
            }
        }
    }
}
