using System;
using System.Threading.Tasks;

namespace Zalleren.Net2.Net2Server.Events
{
	/// <summary>
	/// Defines an interface to a service that signals or notifies an event. 
	/// </summary>
	public interface INotificationService
	{
		/// <summary>
		/// This is the mechanism for raising notifications. 
		/// </summary>
		/// <param name="notificationEvent">The event to notify.</param>
		Task NotifyEventAsync(object notificationEvent);

		/// <summary>
		/// Raised when a control message arrives from the server, separate from the events sent out
		/// through NotifyEventAsync.
		/// </summary>
		event EventHandler<ControlMessageEventArgs> OnControlEventReceived;

		/// <summary>
		/// Starts the notifier; notifications are sent once this task completes.
		/// </summary>
		Task Start();

		Task Stop();
	}
}
