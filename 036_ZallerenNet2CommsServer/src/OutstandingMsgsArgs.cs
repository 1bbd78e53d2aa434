/*
 * Event data carrying one unsigned message count, set once by the constructor and then only
 * readable.
 */
using System;

namespace Zalleren.Net2.CommsServer
{
    public class OutstandingMsgsArgs : EventArgs
    {
        private readonly uint _outstandingMsgs;

        public uint OutstandingMsgs
        {
            get { return _outstandingMsgs; }
        }

        /// <summary>
        /// Any value, zero included, is stored unchanged.
        /// </summary>
        public OutstandingMsgsArgs(uint outstandingMsgs)
        {
            _outstandingMsgs = outstandingMsgs;
        }
    }
}
