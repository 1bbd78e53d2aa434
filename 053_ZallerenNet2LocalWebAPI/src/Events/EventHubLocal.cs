/*
 * A SignalR hub that sends batches of event dictionaries to named client groups and lets each
 * connection join or leave those groups. PublishNewEvents splits one batch in several independent
 * ways: by occurred value, trigger time, notification type and tenant. One event can therefore
 * reach more than one group. The subscribe methods change group membership for the calling
 * connection, and the roll call pair also broadcasts a control message to the control-events
 * group. Group names are built from strings in both places, so a subscribe name and its publish
 * name must match character for character.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;
using Zalleren.APIData.Net2.Notifications;

namespace Zalleren.Net2.LocalWebApi.Events
{
	[EventHubAuthorize]
	public class EventHubLocal : Hub
	{
		/// <summary>
		/// Passed to Contains so that the NotificationTypes entry is matched through this comparer
		/// instead of the default KeyValuePair equality.
		/// </summary>
		private readonly NotificationTypeComparer _keyValueComparer = new NotificationTypeComparer();

		public void PublishNewEvents(string tenant, IDictionary<string, object>[] events)
		{
			// Events without the Occurred key are skipped. Each distinct value gets one send: two
			// events with value X and one with Y make two calls.
			foreach (var group in events
				.Where(e => e.ContainsKey(MessagePropertyNames.Occurred))
				.GroupBy(e => e[MessagePropertyNames.Occurred]))
			{
				Clients.Group($"occurredEvents_{group.Key}").PublishNewEvents(group.ToArray());
			}

			foreach (var group in events
				.Where(e => e.ContainsKey(MessagePropertyNames.TriggerTime))
				.GroupBy(e => e[MessagePropertyNames.TriggerTime]))
			{
				Clients.Group($"scheduledActionEvents_{group.Key}").PublishNewEvents(group.ToArray());
			}

			// Events are grouped by tenant, or by null when the tenant is missing. Every group
			// still goes to the same group name, so the tenant only decides how the batch is split
			// into calls.
			foreach (var group in events.Where(
				e => e.Contains(
					new KeyValuePair<string, object>(
						MessagePropertyNames.NotificationTypes,
						NotificationTypes.SystemStatusEventsRaw), _keyValueComparer))
				.GroupBy(e => e.ContainsKey(MessagePropertyNames.Tenant) ? e[MessagePropertyNames.Tenant] : null))
			{
				Clients.Group("systemstatus_events_raw").PublishNewEvents(group.ToArray());
			}

			foreach (var group in events.Where(
				e => e.Contains(
					new KeyValuePair<string, object>(
						MessagePropertyNames.NotificationTypes,
						NotificationTypes.SystemStatusPreProcessed), _keyValueComparer))
				.GroupBy(e => e.ContainsKey(MessagePropertyNames.Tenant) ? e[MessagePropertyNames.Tenant] : null))
			{
				Clients.Group("systemstatus_events_preprocessed").PublishNewEvents(group.ToArray());
			}

			foreach (var group in events
				.Where(e => e.ContainsKey(MessagePropertyNames.Tenant))
				.GroupBy(e => e[MessagePropertyNames.Tenant]))
			{
				// Combines the tenant argument with each event's own tenant value. For example,
				// tenant "a" and an event tenant of 5 give "a_tenant_events_5".
				Clients.Group($"{tenant}_tenant_events_{group.Key}").PublishNewEvents(group.ToArray());
			}
		}

		public void SubscribeToControlEvents()
		{
			// Only adds membership. Unlike the roll call methods, no control message is sent.
			Groups.Add(Context.ConnectionId, $"{EventScopes.Control}_control_events");
		}

		public void UnsubscribeToEventControlEvents()
		{
			Groups.Remove(Context.ConnectionId, $"{EventScopes.Control}_control_events");
		}

		public void SubscribeToRollCallEvents(int rollCallReportId)
		{
			Groups.Add(Context.ConnectionId, $"rollcall_report_{rollCallReportId}");

			// The report id goes into the message properties so members of the control group learn
			// which report was subscribed.
			var controlMessage = new ControlMessage
			{
				ControlMessageType = ControlMessageTypes.Subscribe,
				EventTopic = EventTopics.Rollcall,
				MessageProperties = new Dictionary<string, object>
				{
					{"RollCallReportId", rollCallReportId}
				}
			};

			Clients.Group($"{EventScopes.Control}_control_events").PublishControlEvent(controlMessage);
		}

		public void UnsubscribeToRollCallEvents(int rollCallReportId)
		{
			Groups.Remove(Context.ConnectionId, $"rollcall_report_{rollCallReportId}");

			var controlMessage = new ControlMessage
			{
				ControlMessageType = ControlMessageTypes.Unsubscribe,
				EventTopic = EventTopics.Rollcall,
				MessageProperties = new Dictionary<string, object>
				{
					{"RollCallReportId", rollCallReportId}
				}
			};

			Clients.Group($"{EventScopes.Control}_control_events").PublishControlEvent(controlMessage);
		}

		public void SubscribeToDoorEvents(int doorId)
		{
			Groups.Add(Context.ConnectionId, $"door_{doorId}");
		}

		public void UnsubscribeToDoorEvents(int doorId)
		{
			Groups.Remove(Context.ConnectionId, $"door_{doorId}");
		}

		public void SubscribeToDoorStatusEvents(int doorId)
		{
			// If the environment has no tenant, the ?. result is null and the concatenation drops
			// it, giving "doorstatus-door_7" for door 7. Unsubscribe must build the same name.
			Groups.Add(Context.ConnectionId, Context.Request.Environment[MessagePropertyNames.Tenant]?.ToString() + $"doorstatus-door_{doorId}");
		}

		public void UnsubscribeToDoorStatusEvents(int doorId)
		{
			Groups.Remove(Context.ConnectionId, Context.Request.Environment[MessagePropertyNames.Tenant]?.ToString() + $"doorstatus-door_{doorId}");
		}

		public void SubscribeToLiveEvents()
		{
			Groups.Add(Context.ConnectionId, $"{EventScopes.Live}_events");
		}

		public void UnsubscribeToLiveEvents()
		{
			Groups.Remove(Context.ConnectionId, $"{EventScopes.Live}_events");
		}

		public void SubscribeToLockdownEvents()
		{
			Groups.Add(Context.ConnectionId, $"{EventScopes.Lockdown}_events");
		}

		public void UnsubscribeToLockdownEvents()
		{
			Groups.Remove(Context.ConnectionId, $"{EventScopes.Lockdown}_events");
		}

		/// <summary>
		/// These overrides only call the base class and add no connection tracking.
		/// </summary>
		public override Task OnDisconnected(bool stopCalled)
		{
			return base.OnDisconnected(stopCalled);
		}

		public override Task OnConnected()
		{
			return base.OnConnected();
		}

		public override Task OnReconnected()
		{
			return base.OnReconnected();
		}
	}
}
