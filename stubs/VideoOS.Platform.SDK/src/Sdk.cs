// Stand-in for the Milestone XProtect MIP SDK (VideoOS.Platform.SDK): environment set-up, server
// login and the SDK's exceptions.
using System;
using System.Collections.Generic;
using System.Net;

namespace VideoOS.Platform.SDK
{
    public static class Environment
    {
        private static readonly Dictionary<Uri, ICredentials> _servers = new Dictionary<Uri, ICredentials>();

        public static void Initialize() { }

        public static void AddServer(Uri uri, ICredentials credentials, bool masterOnly)
        {
            _servers[uri] = credentials;
        }

        /// <summary>
        /// Logs in to a server added before; any other server is not found.
        /// </summary>
        public static void Login(Uri uri, bool masterOnly)
        {
            // Only the added-server map is checked, and the credentials and masterOnly are never
            // used, so the InvalidCredentialsMIPException the SDK throws on a failed login never
            // arises here.
            if (!_servers.ContainsKey(uri))
                throw new VideoOS.Platform.SDK.Platform.ServerNotFoundMIPException("Server not found: " + uri);
            EnvironmentManager.Instance.MasterSite = new Item { Name = uri.Host, FQID = new FQID { ServerId = new ServerId { ServerHostname = uri.Host } } };
        }
    }
}

namespace VideoOS.Platform.SDK.UI
{
    public static class Environment
    {
        public static void Initialize() { }
    }
}

namespace VideoOS.Platform.SDK.Config
{
    public enum AuthenticationType
    {
        Basic,
        Windows,
        NonWindows
    }
}

namespace VideoOS.Platform.SDK.Platform
{
    public class MIPException : Exception
    {
        public MIPException(string message) : base(message) { }
    }

    public class ServerNotFoundMIPException : MIPException
    {
        public ServerNotFoundMIPException(string message) : base(message) { }
    }

    public class InvalidCredentialsMIPException : MIPException
    {
        public InvalidCredentialsMIPException(string message) : base(message) { }
    }
}
