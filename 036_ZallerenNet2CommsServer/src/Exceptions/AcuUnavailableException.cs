using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Zalleren.Net2.CommsServer.Exceptions
{
    /// <summary>
    /// A custom exception class
    /// </summary>
    [Serializable]
    public class AcuUnavailableException : Exception
    {
        #region Properties

        uint _acuAddress;
        public uint AcuAddress
        {
            get { return _acuAddress; }
            set { _acuAddress = value; }
        }

        /// <summary>
        /// Number of attempts to send a message to the ACU
        /// </summary>
        public uint MessageSendCount { get; set; }

        #endregion

        /// <summary>
        /// Callers must hold serialization formatter permission before the exception's state can be
        /// read out through this method.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info,
            StreamingContext context)
        {
            // Check up front so a null info fails with an argument error naming the parameter
            // rather than a null reference on AddValue.
            if (info == null)
                throw new ArgumentNullException("info");
            info.AddValue("AcuAddress", _acuAddress);

            // The base call writes the message, inner exception and stack trace, so it is needed
            // alongside the added field.
            base.GetObjectData(info, context);
        }


        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public AcuUnavailableException() : base()
        {
        }

        /// <summary>
        /// Constructor for exception
        /// </summary>
        /// <param name="address">Address of the ACU</param>
        public AcuUnavailableException(uint address)
        {
            // This constructor sets no message, so the base default message is reported.
            _acuAddress = address;
        }

        /// <summary>
        /// Constructor with message
        /// </summary>
        /// <param name="Message">A message</param>
        public AcuUnavailableException(string Message) : base(Message)
        {
        }

        public AcuUnavailableException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Constructor for this exception type - required by Exceptions.
        /// </summary>
        protected AcuUnavailableException(SerializationInfo info, StreamingContext context) : base (info, context)
        {
        }

        #endregion
    }
}
