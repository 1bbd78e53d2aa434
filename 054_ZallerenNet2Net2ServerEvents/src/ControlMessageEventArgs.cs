/*
 * Wraps a ControlMessage so it can travel as standard event arguments.
 */
using System;
using Zalleren.APIData.Net2.Notifications;

namespace Zalleren.Net2.Net2Server.Events
{
    public class ControlMessageEventArgs : EventArgs
    {
        public ControlMessage ControlMessage { get; set; }
    }
}
