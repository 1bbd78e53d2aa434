// Stands in for the SignalR 2 server (Microsoft.AspNet.SignalR.Core), which no registry serves here.
// Plain stand-in: the types part 053's EventHubLocal and EventHubAuthorizeAttribute use, called
// members only. Nothing hosts hubs, so no connection ever reaches them.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hubs;

namespace Microsoft.AspNet.SignalR
{
    public interface IRequest
    {
        NameValueCollection QueryString { get; }
        NameValueCollection Headers { get; }
        IDictionary<string, object> Environment { get; }
    }

    public interface IGroupManager
    {
        Task Add(string connectionId, string groupName);
        Task Remove(string connectionId, string groupName);
    }

    public class HubCallerContext
    {
        public HubCallerContext(IRequest request, string connectionId)
        {
            Request = request;
            ConnectionId = connectionId;
        }

        public IRequest Request { get; }
        public string ConnectionId { get; }
    }

    public abstract class Hub : IHub
    {
        public IHubCallerConnectionContext<dynamic> Clients { get; set; }
        public HubCallerContext Context { get; set; }
        public IGroupManager Groups { get; set; }

        public virtual Task OnConnected() => Task.FromResult(0);
        public virtual Task OnReconnected() => Task.FromResult(0);
        public virtual Task OnDisconnected(bool stopCalled) => Task.FromResult(0);

        public void Dispose() { }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class AuthorizeAttribute : Attribute
    {
        /// <summary>
        /// Both checks always refuse in this stub, whatever the request. SignalR's own attribute
        /// lets through an authenticated caller who matches its Users and Roles.
        /// </summary>
        public virtual bool AuthorizeHubConnection(HubDescriptor hubDescriptor, IRequest request) => false;

        public virtual bool AuthorizeHubMethodInvocation(IHubIncomingInvokerContext hubIncomingInvokerContext, bool appliesToMethod) => false;
    }
}

namespace Microsoft.AspNet.SignalR.Hubs
{
    public interface IHub : IDisposable
    {
        HubCallerContext Context { get; set; }
    }

    public interface IHubCallerConnectionContext<T>
    {
        T Group(string groupName, params string[] excludeConnectionIds);
    }

    public class HubDescriptor
    {
        public string Name { get; set; }
    }

    public interface IHubIncomingInvokerContext
    {
        IHub Hub { get; }
    }
}

namespace Microsoft.AspNet.SignalR.Owin
{
    public class ServerRequest : IRequest
    {
        public ServerRequest(IDictionary<string, object> environment)
        {
            Environment = environment;
        }

        /// <summary>
        /// The query string and headers start empty and ignore the environment given. SignalR's
        /// ServerRequest reads both from that OWIN environment.
        /// </summary>
        public NameValueCollection QueryString { get; } = new NameValueCollection();
        public NameValueCollection Headers { get; } = new NameValueCollection();
        public IDictionary<string, object> Environment { get; }
    }
}
