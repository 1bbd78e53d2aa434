/*
 * Four event argument types, each carrying one string set by its constructor; the private setters
 * keep that value fixed for every handler that receives the event.
 */
using System;

namespace Zalleren.Net2.Net2SvrComms.EventHandlers
{
    public class NotificationEventArgs : EventArgs
    {
        public string Notification { get; private set; }
        public NotificationEventArgs(string notification)
        {
            Notification = notification;
        }
    }

    public class TraceMessageEventArgs : EventArgs
    {
        public string TraceMessage { get; private set; }
        public TraceMessageEventArgs(string traceMessage)
        {
            TraceMessage = traceMessage;
        }
    }

    public class CommandEventArgs : EventArgs
    {
        public string Command { get; private set; }
        public CommandEventArgs(string command)
        {
            Command = command;
        }
    }

    public class CloseConnectionEventArgs : EventArgs
    {
        /// <summary>
        /// The key is stored exactly as given, with no check for null or empty, so handlers must
        /// allow for either.
        /// </summary>
        public string Key { get; private set; }
        public CloseConnectionEventArgs(string key)
        {
            Key = key;
        }
    }
}
