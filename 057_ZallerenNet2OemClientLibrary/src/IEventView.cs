using System;
using System.ComponentModel;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Event view.
	/// </summary>
	public interface IEventView 
	{
		/// <summary>
		/// Gets the OEM CU address.
		/// </summary>
		/// <value>The OEM CU address.</value>
		int Address { get; }
		
		/// <summary>
		/// Gets the card number.
		/// </summary>
		/// <value>The card number.</value>
		int CardNumber { get; }
		
		/// <summary>
		/// Gets the details.
		/// </summary>
		/// <value>The details.</value>
		string Details { get; }
		
		/// <summary>
		/// Gets the event identifier.
		/// </summary>
		/// <value>The event identifier.</value>
		int EventId { get; }

		/// <summary>
		/// Gets the event description.
		/// </summary>
		/// <value>The event description.</value>
		string EventDescription { get; }

		/// <summary>
		/// Gets the event sub description.
		/// </summary>
		/// <value>The event sub description.</value>
		string EventSubDescription { get; }

		/// <summary>
		/// Gets the type of the event sub.
		/// </summary>
		/// <value>The type of the event sub.</value>
		short EventSubType { get; }

		/// <summary>
		/// Gets the type of the event sub (Enumerated)
		/// </summary>
		/// <value>The type of the event sub.</value>
		/// This uses the Net2EventSubTypes enumeration as detailed in the ISDK document
		EventViewEnums.Net2EventSubTypes EventSubTypeEnumerated { get; }
		
		/// <summary>
		/// Gets the event date time.
		/// </summary>
		/// <value>The event date time.</value>
		DateTime EventDateTime { get; }

		/// <summary>
		/// Gets the event date.
		/// </summary>
		/// <value>The event date.</value>
		string EventDate { get; }

		/// <summary>
		/// Gets the event time.
		/// </summary>
		/// <value>The event time.</value>
		string EventTime { get; }

		/// <summary>
		/// Gets the event type.
		/// </summary>
		/// <value>The event type.</value>
		short EventType { get; }

		/// <summary>
		/// Gets the type of the event (Enumerated)
		/// </summary>
		/// <value>The event type.</value>
		/// This uses the Net2EventTypes enumeration as detailed in the ISDK document
		EventViewEnums.Net2EventTypes EventTypeEnumerated { get; }

		/// <summary>
		/// Gets the event type description.
		/// </summary>
		/// <value>The event type description.</value>
		string EventTypeDescription { get; }

		/// <summary>
		/// Gets the input identifier.
		/// </summary>
		/// <value>The input identifier.</value>
		int InputId { get; }

		/// <summary>
		/// Gets the io board identifier.
		/// </summary>
		/// <value>The io board identifier.</value>
		int IoBoardId { get; }

		/// <summary>
		/// Gets the name of the device.
		/// </summary>
		/// <value>The name of the device.</value>
		string DeviceName { get; }

		/// <summary>
		/// Gets the output identifier.
		/// </summary>
		/// <value>The output identifier.</value>
		int OutputId { get; }
		
		/// <summary>
		/// Gets the sub address.
		/// </summary>
		/// <value>The sub address.</value>
		short SubAddress { get; }
		
		/// <summary>
		/// Gets the username.
		/// </summary>
		/// <value>The username.</value>
		string Username { get; }

		/// <summary>
		/// Gets the user id.
		/// </summary>
		/// <value>The user id.</value>
		int UserId { get; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="IEventView"/> is on line.
		/// </summary>
		/// <value><c>true</c> if on line; otherwise, <c>false</c>.</value>
		bool OnLineInd { get; }

		/// <summary>
		/// Get the ACU Status - populated via the ACUStatus/ACUStatusType event
		/// </summary>
		/// <value><c>short.</c></value>
		/// This contains the CU status simle number as outlined in the OEM Interface Manual
		short AcuStatus { get; }

		/// <summary>
		/// Gets the linked event number.
		/// </summary>
		/// <value>The linked event (database event number).</value>
		int LinkedEvent { get; }

		/// <summary>
		/// Gets the diagnostic values, base64 encoded.
		/// </summary>
		/// <value>The Base64 encoded diagnostic values.</value>
		/// This is used for EasyProx Diagnostics retrievals. Currently undocumented.
		[EditorBrowsable(EditorBrowsableState.Never)]
		string Base64EasyproxDiagValues { get; }
	}
}
