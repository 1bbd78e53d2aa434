/*
 * Event data pairing a completion percentage with a QueryType, both set once in the constructor
 * and read-only to outside code.
 */
using System;

namespace Zalleren.Net2.Timeline.Control
{
    public class DataChangeEventArgs : EventArgs
    {
        public DataChangeEventArgs(int percentComplete, QueryType queryType)
        {
            QueryType = queryType;
            PercentComplete = percentComplete;
        }

        public int PercentComplete { get; private set; }
        public QueryType QueryType { get; private set; }
    }
}
