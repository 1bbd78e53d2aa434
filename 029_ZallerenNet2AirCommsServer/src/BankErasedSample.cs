/*
 * Records that a device's bank was erased, with its serial number and event time. It can emit that
 * data as an XML element and is never flagged as an LQI sample.
 */
using System;
using System.Xml.Linq;

namespace Zalleren.Net2.AirCommsServer
{
    public class BankErasedSample : INanoLifeSignal
    {
        public UInt32 SerialNumber { get; private set; }

        private readonly DateTime _eventTime;

        #region Implementation of INanoLifeSignal

        public XElement ExtractXml()
        {
            // Gives BankErasedSample/SerialNumber/EvtTime; the time is formatted by XElement's
            // DateTime conversion, not by local culture.
            var doc = new XElement("BankErasedSample",
                new XElement("SerialNumber", SerialNumber),
                    new XElement("EvtTime", _eventTime));

            return doc;
        }

        public bool IsLqiSample { get; private set; }

        #endregion

        public BankErasedSample(uint sNo, DateTime evtDate)
        {
            SerialNumber = sNo;
            // Always false here, and the private setter keeps it that way after construction.
            IsLqiSample = false;
            _eventTime = evtDate;
        }
    }
}
