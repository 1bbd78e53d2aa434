using System;
using System.Diagnostics;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Members of CommsChannel that its pieces and the channel types use but that are not declared in
    /// them.
    /// </summary>
    public abstract partial class CommsChannel
    {
        /// <summary>XPath of the function code in a channel command (as //Net2/CommsServer/FunctionCode for the server).</summary>
        private const string ssNet2FunctionCode = "//Net2/CommsChannel/FunctionCode";

        /// <summary>End of a controller frame.</summary>
        protected const byte ETX = (byte)Net2ControlCharacters.ETX;

        /// <summary>Guards _inBuffer and _totalBytesRead between the reading callbacks and the worker.</summary>
        protected readonly object _inBufferLock = new object();

        /// <summary>Time from a poll to its answer.</summary>
        protected readonly Stopwatch _pollingStopWatch = new Stopwatch();

        /// <summary>Space of the receive buffer.</summary>
        protected int _maxBufferLength
        {
            get { return _inBuffer.Length; }
        }

        /// <summary>
        /// Sends an ACU its polling slot (10000 for a unit that is not to be polled). The slot goes in
        /// the protocol's decimal-digit form used for the door open time, five digits, highest first.
        /// </summary>
        protected void SetPollingConfig(uint acuAddress, uint pollingSlot)
        {
            byte[] data = new byte[5];
            for (int i = data.Length - 1; i >= 0; i--)
            {
                data[i] = (byte)(pollingSlot % 10U);
                pollingSlot /= 10U;
            }

            AddVeryUrgentMessage(new Net2Message(acuAddress, 0, FunctionCodes.SET_POLLING_CONFIG, data));
        }
    }
}
