/*
 * Hands one Net2Notification to handlers that match the delegate declared here; the notification
 * is fixed when the arguments are built.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using log4net;
using Zalleren.Net2.Language;


namespace Zalleren.Net2.CommsServerUtils
{
	public delegate void Net2NotificationEventHandler(object sender, Net2NotificationEventArgs e);

	public class Net2NotificationEventArgs : EventArgs
	{
		private readonly Net2Notification _net2Notification;

		public Net2Notification Notification
		{
			get
			{
				return _net2Notification;
			}
		}

		public Net2NotificationEventArgs(Net2Notification net2Notification)
		{
			// The notification is accepted as given, null included, and cannot be replaced later.
			_net2Notification = net2Notification;
		}
	}
}
