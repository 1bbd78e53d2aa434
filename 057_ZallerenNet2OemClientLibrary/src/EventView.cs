/*
 * Builds a read-only snapshot of one event record from a typed data row and exposes it through
 * IEventView. The constructor checks each column's null flag before reading it, because reading a
 * null column from a typed dataset row throws. A null column leaves its property at the type
 * default: 0, null, false or DateTime.MinValue. Such a default cannot be told apart from a stored
 * value of the same. The setters are private, so the values are fixed once construction ends.
 */
using System;
using System.ComponentModel;

namespace Zalleren.Net2.OemClientLibrary
{
    internal class EventView:IEventView
    {
        /// <summary>
        /// Each column is copied on its own, so their order does not matter. The only linked values
        /// are the enumerated and description properties, which come from the same raw type or
        /// subtype code.
        /// </summary>
        public EventView(EventsSet.EventRow thisRow)
        {
            if (!thisRow.IsEventIDNull())
                EventId = thisRow.EventID;

            if (!thisRow.IsEventDescriptionNull())
                EventDescription = thisRow.EventDescription;

            if (!thisRow.IsEventDateTimeNull())
                EventDateTime = thisRow.EventDateTime;

            if (!thisRow.IsEventDateNull())
                EventDate = thisRow.EventDate;

            if (!thisRow.IsEventTimeNull())
                EventTime = thisRow.EventTime;

            if (!thisRow.IsEventTypeNull())
            {
                EventType = thisRow.EventType;
                // The raw Int16 code is cast to the enum without a range check, so a code with no
                // matching member still converts. ToString then returns the member name, or for an
                // undefined code just its digits, such as "999".
                EventTypeEnumerated = (EventViewEnums.Net2EventTypes)thisRow.EventType;
                EventTypeDescription = EventTypeEnumerated.ToString();
            }

            if (!thisRow.IsEventSubTypeNull())
            {
                EventSubType = thisRow.EventSubType;
                // When the subtype column is null, all three subtype properties stay at their
                // defaults. The description is then null, not the name of the member with value
                // zero.
                EventSubTypeEnumerated = (EventViewEnums.Net2EventSubTypes)thisRow.EventSubType;
                EventSubDescription = EventSubTypeEnumerated.ToString();
            }

            if (!thisRow.IsAddressNull())
                Address = thisRow.Address;

            if (!thisRow.IsSubAddrNull())
                SubAddress = thisRow.SubAddr;

            if (!thisRow.IsDeviceNameNull())
                DeviceName = thisRow.DeviceName;

            if (!thisRow.IsUserIDNull())
                UserId = thisRow.UserID;

            if (!thisRow.IsUserNameNull())
                Username = thisRow.UserName;

            if (!thisRow.IsCardNoNull())
                CardNumber = thisRow.CardNo;

            if (!thisRow.IsDetailsNull())
                Details = thisRow.Details;

            if (!thisRow.IsIOBoardIDNull())
                IoBoardId = thisRow.IOBoardID;

            if (!thisRow.IsInputIDNull())
                InputId = thisRow.InputID;

            if (!thisRow.IsOutputIDNull())
                OutputId = thisRow.OutputID;

            if (!thisRow.IsFirstNameNull())
                FirstName = thisRow.FirstName;

            if (!thisRow.IsMiddleNameNull())
                MiddleName = thisRow.MiddleName;

            if (!thisRow.IsSurnameNull())
                Surname = thisRow.Surname;

            if (!thisRow.IsLinkedEventNull())
                LinkedEvent = thisRow.LinkedEvent;

            if (!thisRow.IsOnLineIndNull())
                OnLineInd = thisRow.OnLineInd;

            if (!thisRow.IsAcuStatusNull())
                AcuStatus = thisRow.AcuStatus;

            if (!thisRow.IsNet2NotificationTypeNull())
                Net2NotificationType = thisRow.Net2NotificationType;

            if (!thisRow.IsBase64EasyproxDiagValuesNull())
                Base64EasyproxDiagValues = thisRow.Base64EasyproxDiagValues;
        }
 
        public int EventId { get; private set; }
        public string EventDescription { get; private set; }
        public DateTime EventDateTime { get; private set; }
        /// <summary>
        /// EventDate and EventTime are kept as the row's own strings alongside EventDateTime.
        /// Nothing here derives one from the other, so they match only if the row's columns do.
        /// </summary>
        public string EventDate { get; private set; }
        public string EventTime { get; private set; }
        public Int16 EventType { get; private set; }
        public EventViewEnums.Net2EventTypes EventTypeEnumerated { get; private set; }
        public string EventTypeDescription { get; private set; }
        public Int16 EventSubType { get; private set; }
        public EventViewEnums.Net2EventSubTypes EventSubTypeEnumerated { get; private set; }
        public string EventSubDescription { get; private set; }
        public int Address { get; private set; }
        public Int16 SubAddress { get; private set; }
        public string DeviceName { get; private set; }
        public int UserId { get; private set; }
        public string Username { get; private set; }
        public int CardNumber { get; private set; }
        public string Details { get; private set; }
        public int IoBoardId { get; private set; }
        public int InputId { get; private set; }
        public int OutputId { get; private set; }
        public string Surname { get; private set; }
        public string MiddleName { get; private set; }
        public string FirstName { get; private set; }
        public string Department { get; private set; }
        public int LinkedEvent { get; private set; }
        /// <summary>
        /// False both when the row holds false and when the column is null.
        /// </summary>
        public bool OnLineInd { get; private set; }        
        public Int16 AcuStatus { get; private set; }

        /// <summary>
        /// EditorBrowsable Never hides this from IntelliSense, but it stays public and is still
        /// filled from the row when the column has a value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Base64EasyproxDiagValues { get; private set; }
        
        public string Net2NotificationType { get; private set; }
        public string UserTicket { get; private set; }
    }
}
