/*
 * Defines one life-signal sample: the sender's serial number, whether it is an LQI sample, and its
 * XML form.
 */
using System.Xml.Linq;

namespace Zalleren.Net2.AirCommsServer
{
    public interface INanoLifeSignal
    {
        uint SerialNumber { get; }
        XElement ExtractXml();
        bool IsLqiSample { get; }
    }
}
