using System;

namespace Zalleren.Net2.UserImageVerification
{
    /// <summary>
    /// Encapsulates all information in the received XML Event.
    /// </summary>
    public class Net2Event
    {
        /// <summary>
        /// Gets or sets peripheral state as defined by the ACU event.
        /// </summary>
        public short AcuStatus { get; set; }
        
        /// <summary>
        /// Gets or sets the ACU's Net2 Address
        /// </summary>
        public int Address { get; set; }

        /// <summary>
        /// Gets or sets the event description.
        /// </summary>
        public string EventDescription { get; set; }

        /// <summary>
        /// Gets or sets the user's ID.
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// Gets or sets the card number.
        /// </summary>
        public int CardNumber { get; set; }

        /// <summary>
        /// Gets or sets local clock settings at the time of an event. 
        /// </summary>
        public DateTime EventDateTime { get; set; }

        /// <summary>
        /// Gets or sets the event type.
        /// </summary>
        public short EventType { get; set; }
    }
}
