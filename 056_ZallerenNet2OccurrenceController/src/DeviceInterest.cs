using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

// In the namespace both of its users import: the registrar here (056) and the OEM client library (057).
namespace Zalleren.Net2.Utils
{
    /// <summary>
    /// What a client wants to be told about. ByDeviceAddress and BySerialNumber are the client's
    /// names for DeviceSerialNumber (a controller's address is its serial number).
    /// </summary>
    public enum DeviceInterestCriteria
    {
        DeviceSerialNumber,
        ByDeviceAddress = DeviceSerialNumber,
        BySerialNumber = DeviceSerialNumber,
        SubAddress,
        CardNumber,
        EventType,
        KeyStatus,
        UserID,
        InterestInDeleted
    }

    /// <summary>
    /// One interest request, built by a client with AddSearchCriterion and sent as InterestRequestXml,
    /// then read back on the server with AcceptInterestRequestXml. The first criterion whose value has
    /// the wrong type makes the request invalid, and the report names it.
    /// </summary>
    public class DeviceInterest
    {
        private static readonly Dictionary<DeviceInterestCriteria, Type> _valueTypes = new Dictionary<DeviceInterestCriteria, Type>
        {
            { DeviceInterestCriteria.DeviceSerialNumber, typeof(uint) },
            { DeviceInterestCriteria.SubAddress, typeof(byte) },
            { DeviceInterestCriteria.CardNumber, typeof(uint) },
            { DeviceInterestCriteria.EventType, typeof(Net2EventTypes) },
            { DeviceInterestCriteria.KeyStatus, typeof(bool) },
            { DeviceInterestCriteria.UserID, typeof(int) },
            { DeviceInterestCriteria.InterestInDeleted, typeof(bool) }
        };

        private readonly List<KeyValuePair<DeviceInterestCriteria, object>> _criteria = new List<KeyValuePair<DeviceInterestCriteria, object>>();

        public Guid InterestId { get; private set; }
        public Guid UserTicket { get; private set; }
        public string InterestRequestValidationReport { get; private set; }

        public bool InterestRequestIsValid
        {
            get { return string.IsNullOrEmpty(InterestRequestValidationReport); }
        }

        public DeviceInterest(Guid userTicket)
        {
            InterestId = Guid.NewGuid();
            UserTicket = userTicket;
            InterestRequestValidationReport = string.Empty;
        }

        public void AddSearchCriterion<T>(DeviceInterestCriteria criterion, T value)
        {
            if (!InterestRequestIsValid)
            {
                return;
            }

            if (!_valueTypes.ContainsKey(criterion) || _valueTypes[criterion] != typeof(T))
            {
                InterestRequestValidationReport = string.Format(CultureInfo.InvariantCulture, "Criterion {0} does not take a value of type {1}", criterion, typeof(T).Name);
                return;
            }

            _criteria.Add(new KeyValuePair<DeviceInterestCriteria, object>(criterion, value));
        }

        public string InterestRequestXml
        {
            get
            {
                return new XElement("DeviceInterest",
                    new XAttribute("InterestId", InterestId),
                    new XAttribute("UserTicket", UserTicket),
                    _criteria.Select(c => new XElement("Criterion",
                        new XAttribute("Name", (int)c.Key),
                        new XAttribute("Value", Convert.ToString(c.Value, CultureInfo.InvariantCulture))))).ToString();
            }
        }

        /// <summary>
        /// Replaces this request with the one in the XML; false, with the report set, when the XML is
        /// malformed or a criterion or value is unknown.
        /// </summary>
        public bool AcceptInterestRequestXml(string interestXml)
        {
            _criteria.Clear();
            InterestRequestValidationReport = string.Empty;

            try
            {
                var root = XElement.Parse(interestXml);
                InterestId = Guid.Parse((string)root.Attribute("InterestId"));
                UserTicket = Guid.Parse((string)root.Attribute("UserTicket"));

                foreach (var c in root.Elements("Criterion"))
                {
                    var criterion = (DeviceInterestCriteria)Enum.Parse(typeof(DeviceInterestCriteria), (string)c.Attribute("Name"));
                    if (!_valueTypes.ContainsKey(criterion))
                    {
                        throw new FormatException("Unknown criterion " + (string)c.Attribute("Name"));
                    }

                    var type = _valueTypes[criterion];
                    var text = (string)c.Attribute("Value");
                    var value = type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                    _criteria.Add(new KeyValuePair<DeviceInterestCriteria, object>(criterion, value));
                }
            }
            catch (Exception ex)
            {
                _criteria.Clear();
                InterestRequestValidationReport = "Invalid interest request: " + ex.Message;
                return false;
            }

            return true;
        }

        public IEnumerable<DeviceInterestCriteria> ListAvailableCriteria()
        {
            return _criteria.Select(c => c.Key).Distinct().ToList();
        }

        public IEnumerable<T> ObtainValuesForCriterion<T>(DeviceInterestCriteria criterion)
        {
            return _criteria.Where(c => c.Key == criterion).Select(c => (T)c.Value).ToList();
        }
    }
}
