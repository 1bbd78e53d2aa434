/*
 * Declares an internal class in this namespace that has no members.
 */
using System.Collections.Concurrent;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Notifications;
using log4net;

namespace Zalleren.Net2.Net2Server.Events
{
    internal class Net2AdminEventAggregator
    {
        
    }
}
