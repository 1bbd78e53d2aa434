/*
 * Carries a device serial number and its link quality statistics as XML, and hands that same
 * element back through ExtractXml for INanoLifeSignal.
 */
using System;
using System.Xml.Linq;
using Zalleren.Net2.OccurrenceController;

namespace Zalleren.Net2.AirCommsServer
{
    public class LinkQualityEventArgs : EventArgs, INanoLifeSignal
    {
        public uint SerialNumber { get; private set; }

        public XElement LinkQualityStatsXml { get; private set; }

        public bool IsLqiSample { get; private set; }

        public LinkQualityEventArgs(uint sNo, XElement xml)
        {
            SerialNumber = sNo;
            // The only constructor sets this false, and the private setter leaves no other way to
            // change it here.
            IsLqiSample = false;
            LinkQualityStatsXml = xml;
        }

        public XElement ExtractXml()
        {
            return LinkQualityStatsXml;
        }
    }
}
