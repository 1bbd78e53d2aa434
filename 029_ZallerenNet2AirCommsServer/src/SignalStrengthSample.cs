using System;
using System.Xml.Linq;

namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// Implement a Signal Strength Sample
    /// </summary>
    public class SignalStrengthSample : INanoLifeSignal
    {
        /// <summary>
        /// The sample's SerialNumber.
        /// </summary>
        public UInt32 SerialNumber { get; private set; }

        /// <summary>
        /// The sample's LinkQuality.
        ///Note - LQ can be 0..9 or 0..100   
        /// </summary>
        public byte LinkQuality { get; private set; }

        /// <summary>
        /// The SerialNo of the Bridge which collected this sample.
        /// </summary>
        public UInt32 BridgeSerialNo { get; private set; }

        /// <summary>
        /// The sample's ArrivalTime.
        /// </summary>
        public DateTime ArrivalTime { get; private set; }

        /// <summary>
        /// This constructor always sets the flag to true; the setter is private, so nothing outside
        /// the class can change it.
        /// </summary>
        public bool IsLqiSample { get; private set; }

        /// <summary>
        /// Construct from values.
        /// </summary>
        /// <param name="sNo"></param>
        /// <param name="lqi"></param>
        /// <param name="brSNo"></param>
        /// <param name="sDate"></param>
        public SignalStrengthSample(uint sNo, byte lqi, uint brSNo, DateTime sDate)
        {
            // LinkQuality is stored unscaled; as noted above, it may be on a 0 to 9 or a 0 to 100
            // scale.
            IsLqiSample = true;
            SerialNumber = sNo;
            LinkQuality = lqi;
            BridgeSerialNo = brSNo;
            ArrivalTime = sDate;
        }

        /// <summary>
        /// Extract this sample in a form which is suitable for XML serialization
        /// </summary>
        /// <returns>An XML element</returns>
        public XElement ExtractXml()
        {
            // Element names and order form the exported XML layout, so readers of that XML depend
            // on them.
            return new XElement("Sample",
                                new XElement("NanoSNo", SerialNumber),
                                new XElement("LinkQuality", LinkQuality),
                                new XElement("BridgeSNo", BridgeSerialNo),
                                new XElement("ArrivalDateTime", ArrivalTime.ToString("yyyy-MM-ddTHH:mm:ssZ"))
                    );
        }
    }
}
