/*
 * Runs the Local Web API without IIS or OWIN. Start builds the Web API configuration and its
 * handler chain, opens an HttpListener and starts a background accept loop. Each accepted request
 * is copied into an HttpRequestMessage, sent through an HttpMessageInvoker over the HttpServer,
 * and the resulting HttpResponseMessage is copied back onto the listener response. Stop, which
 * also runs when the start token is cancelled, closes the listener; this makes the pending accept
 * throw, which ends the loop.
 */
namespace Zalleren.Net2.LocalWebApi
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web.Http;
    using log4net;
    using Unity;
    using Zalleren.Auth.Net2;
    using Zalleren.Net2.CommsServer;
    using Zalleren.Net2.LocalWebApi.Auth;
    using Zalleren.Net2.LocalWebApi.Dependencies;

    /// <summary>
    /// Hosts the Local Web API: System.Net.HttpListener on the given url (localhost) feeds each
    /// request to Web API's HttpServer (attribute routes, the exception filter, the Unity services),
    /// behind the token endpoint and the bearer-token check.
    /// </summary>
    public class LocalWebApiServer
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string _url;
        /// <summary>
        /// Set by Start; Stop closes it but does not clear it, which is why IsRunning also checks
        /// IsListening.
        /// </summary>
        private HttpListener _listener;
        private HttpServer _server;

        public LocalWebApiServer(string url)
        {
            _url = url;
        }

        public bool IsRunning()
        {
            return _listener != null && _listener.IsListening;
        }

        public void Start(ICommsServer commsServer, CancellationToken cancellationToken)
        {
            // This runs before anything can sign or check a token; the Mono provider only replaces
            // IdentityModel's default when running under Mono.
            MonoRsaCryptoProvider.UseWhereNeeded();
            ClientStore.GetValidClients();

            var container = UnityConfig.RegisterComponents(commsServer, cancellationToken);
            var config = new HttpConfiguration();
            config.MapHttpAttributeRoutes();
            config.Filters.Add(new ExceptionHandlerAttribute());
            config.DependencyResolver = new UnityDependencyResolver(container);
            // LocalOnly shows error details only for requests whose MS_IsLocal property is true,
            // and ToRequestMessage sets that property from HttpListenerRequest.IsLocal.
            config.IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.LocalOnly;
            SwaggerConfig.Register(config);

            // One token provider instance is shared by both handlers, so tokens issued by the
            // token endpoint are checked with the same provider.
            var tokenProvider = container.Resolve<ITokenProvider>();
            // Message handlers run in the order they are added. The token endpoint therefore
            // answers its POSTs before the bearer check, and a token request needs no bearer
            // token.
            config.MessageHandlers.Add(new TokenEndpointHandler(container.Resolve<Zalleren.APIData.Net2.Services.IApiAuthorizationService>(), tokenProvider));
            config.MessageHandlers.Add(new BearerTokenHandler(tokenProvider));
            // Attribute routes and handlers are fixed here, before the HttpServer is built around
            // the configuration.
            config.EnsureInitialized();

            _server = new HttpServer(config);
            _listener = new HttpListener();
            _listener.Prefixes.Add(_url.TrimEnd('/') + "/");
            _listener.Start();
            _logger.Info("Local Web API listening on " + _url);

            // A local copy keeps the cancellation callback and the loop tied to the listener made
            // by this call.
            var listener = _listener;
            // The IsListening check stops a cancellation that comes after an explicit Stop from
            // closing the listener a second time.
            cancellationToken.Register(() => { if (listener.IsListening) Stop(); });
            // Passing false means disposing the invoker would not dispose the HttpServer, which
            // Stop disposes itself. Start returns while the loop runs on a pool thread.
            Task.Run(() => AcceptLoop(listener, new HttpMessageInvoker(_server, false)));
        }

        public void Stop()
        {
            // This returns quietly if Start was never called.
            var listener = _listener;
            if (listener == null)
            {
                return;
            }
            // Closing the listener makes the awaited GetContextAsync in AcceptLoop throw, and that
            // ends the loop.
            listener.Close();
            _server?.Dispose();
            _logger.Info("Local Web API stopped");
        }

        private static async Task AcceptLoop(HttpListener listener, HttpMessageInvoker invoker)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Any failure here is treated as the listener being closed, so the loop ends
                    // instead of spinning.
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // The listener was closed.
                    return;
                }
                // Each request is served on its own task and is not awaited, so a slow request
                // does not hold up the next accept. ServeAsync catches its own exceptions.
                _ = Task.Run(() => ServeAsync(context, invoker));
            }
        }

        private static async Task ServeAsync(HttpListenerContext context, HttpMessageInvoker invoker)
        {
            try
            {
                using (var request = ToRequestMessage(context.Request))
                using (var response = await invoker.SendAsync(request, CancellationToken.None).ConfigureAwait(false))
                {
                    await WriteResponseAsync(response, context.Response).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Local Web API request failed", ex);
                // Setting the status can throw once headers are already sent, so that failure is
                // swallowed.
                try
                {
                    context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                // Close always runs, even after an error, so the client's connection is always
                // completed.
                try
                {
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private static HttpRequestMessage ToRequestMessage(HttpListenerRequest listenerRequest)
        {
            var request = new HttpRequestMessage(new HttpMethod(listenerRequest.HttpMethod), listenerRequest.Url);
            // Content is always a stream, empty when the request has no body, so handlers such as
            // TokenEndpointHandler never see null Content.
            var body = new MemoryStream();
            if (listenerRequest.HasEntityBody)
            {
                listenerRequest.InputStream.CopyTo(body);
                // The stream is rewound after copying so that readers start from the first byte.
                body.Position = 0;
            }
            request.Content = new StreamContent(body);
            foreach (var name in listenerRequest.Headers.AllKeys)
            {
                var values = listenerRequest.Headers.GetValues(name);
                // Headers that request headers reject, such as Content-Type, are added as content
                // headers instead.
                if (!request.Headers.TryAddWithoutValidation(name, values))
                {
                    request.Content.Headers.TryAddWithoutValidation(name, values);
                }
            }
            // Web API's IsLocal check reads this property as a Lazy<bool>, so it is only computed
            // when something asks for it.
            request.Properties["MS_IsLocal"] = new Lazy<bool>(() => listenerRequest.IsLocal);
            return request;
        }

        private static async Task WriteResponseAsync(HttpResponseMessage response, HttpListenerResponse listenerResponse)
        {
            listenerResponse.StatusCode = (int)response.StatusCode;
            listenerResponse.StatusDescription = response.ReasonPhrase ?? string.Empty;
            // The body is written below from a buffer with an explicit length, so a
            // Transfer-Encoding from the response is not passed on.
            foreach (var header in response.Headers.Where(h => !h.Key.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase)))
            {
                listenerResponse.Headers.Add(header.Key, string.Join(",", header.Value));
            }
            if (response.Content == null)
            {
                listenerResponse.ContentLength64 = 0;
                return;
            }
            // The whole body is buffered so its length is known before anything is written.
            var body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            // Content-Length is dropped because ContentLength64 is set from the actual byte count,
            // and Content-Type goes through the ContentType property.
            foreach (var header in response.Content.Headers.Where(h => !h.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)))
            {
                if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    listenerResponse.ContentType = string.Join(",", header.Value);
                }
                else
                {
                    listenerResponse.Headers.Add(header.Key, string.Join(",", header.Value));
                }
            }
            // For example, a 120-byte JSON body gives ContentLength64 = 120, and then exactly
            // those 120 bytes are written.
            listenerResponse.ContentLength64 = body.Length;
            await listenerResponse.OutputStream.WriteAsync(body, 0, body.Length).ConfigureAwait(false);
        }
    }
}
