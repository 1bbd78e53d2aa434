/*
 * Carries one nano's online countdown as an INanoLifeSignal for XML output. When built with
 * decrement set, ExtractXml returns an empty NanoCountdownSample element; otherwise it adds
 * SerialNumber and OnlineCountdown children. IsLqiSample is always false.
 */
using System.Xml.Linq;
using log4net;
using Zalleren.Net2.OccurrenceController;

namespace Zalleren.Net2.AirCommsServer
{
    public class NanoCountdownSample : INanoLifeSignal
    {
        /// <summary>
        /// Chooses between the empty and the full XML form.
        /// </summary>
        private readonly bool _shouldDecrement;
        private readonly uint _onlineCountDown;
        public uint SerialNumber { get; private set; }
        public bool IsLqiSample { get; private set; }

        public XElement ExtractXml()
        {
            return _shouldDecrement ? new XElement("NanoCountdownSample") : new XElement("NanoCountdownSample", new XElement("SerialNumber", SerialNumber), new XElement("OnlineCountdown", _onlineCountDown));
        }

        public NanoCountdownSample(uint sNo, uint countDown, bool decrement) {
            IsLqiSample = false;
            _shouldDecrement = decrement;
            SerialNumber = sNo;
            _onlineCountDown = countDown;
        }
    }
}
