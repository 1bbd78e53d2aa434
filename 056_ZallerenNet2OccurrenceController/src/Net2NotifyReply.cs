/*
 * Turns a sequence of device notifications into an XML string with a Net2Notify root and one
 * EventInfo child per notification. A single static XDocument is reused across calls: its root is
 * created on first use and emptied at the start of each call before new children are added. Any
 * exception is logged, and the method then returns null instead of the XML.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;
using log4net;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;


namespace Zalleren.Net2.OccurrenceController
{
    public static class Net2NotifyReply
    {
        static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        static readonly XDocument _docFactory = new XDocument();

        public static string CreateNotificationReply(IEnumerable<INet2Notify> serverResponses)
        {
            string returnValue = null;
            
            try
            {
                InitialiseSchema();

                // Clearing the root drops the previous call's EventInfo elements; without it, each
                // reply would also contain every earlier one.
                if (_docFactory.Root != null)
                {
                    _docFactory.Root.RemoveNodes();
                }
                
                foreach (var notify in serverResponses)
                {
                    BuildResponse(notify);
                }

                returnValue = _docFactory.ToString();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return returnValue;
        }

        static void InitialiseSchema()
        {
            if (_docFactory.Root == null)
            {
                _docFactory.Add(new XElement("Net2Notify"));
            }
        }


        static void BuildResponse(INet2Notify notify)
        {
            if (_docFactory.Root == null)
            {
                return;
            }

            XElement eventInfo = new XElement("EventInfo");
            _docFactory.Root.Add(eventInfo);
            eventInfo.Add(new XElement("SerialNo", notify.Addrs));
            eventInfo.Add(new XElement("SubAddr", notify.SubAddrs));
            // The event type is written by name; a value with no matching Net2EventTypes member
            // gives null and leaves the element empty.
            eventInfo.Add(new XElement("EventTypeId", Enum.GetName(typeof(Net2EventTypes), notify.EventTypeAsInt)));
            eventInfo.Add(new XElement("Timestamp", notify.EventDateTime));
            eventInfo.Add(new XElement("CardNo", notify.CardNumber));
        }
    }
}
