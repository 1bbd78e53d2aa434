/*
 * Dispatches an incoming HTTP request to the route that a RouteTable matches and turns the outcome
 * into an HttpResponse. After a match, a service context is built from the request headers, then
 * the route's concrete kind picks the path: actions answer an empty 200, functions answer a 200
 * whose body is their serialized result, and the parameter variants first deserialize the request
 * body into the route's declared type. Unmatched requests get 404 and unrecognised route kinds get
 * 500. Exceptions go to the optional handler, and are rethrown when it is absent or returns null.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Zalleren.Comms.HttpMessage.Routes
{
    public class RouteTableMessageProcessor : IMessageResponseProcessor<HttpRequest, HttpResponse>
    {
        private readonly ISerializer _serializer;
        private readonly RouteTable _routeTable;
        private readonly IDictionary<string, string> _defaultHeaders;
        private readonly IRouteExceptionHandler _exceptionHandler;
        private readonly IServiceContextCreator _serviceContext;

        public RouteTableMessageProcessor(ISerializer serializer, RouteTable routeTable, 
            IServiceContextCreator serviceContext, IRouteExceptionHandler exceptionHandler = null)
        {
            // Each response gets a new dictionary copied from this one, so changing one response's
            // headers leaves this set and other responses unchanged.
            _defaultHeaders = new Dictionary<string, string> { { "KeepHttpConnectionAlive", "false" } };
            _serializer = serializer;
            _routeTable = routeTable;
            _exceptionHandler = exceptionHandler;
            _serviceContext = serviceContext;
        }

        public async Task<HttpResponse> ProcessMessageAsync(HttpRequest message)
        {
            HttpResponse response;
            try
            {
                var matchedRoute = _routeTable.FindMatchedRoute(message);
                // Returning here skips context creation, so an unmatched request never creates a
                // context store.
                if (matchedRoute == null)
                    return CreateErrorResponse(HttpStatusCode.NotFound);

                // Runs after matching and before any route code, so the route executes with the
                // context built from this request's headers.
                _serviceContext.CreateContextStore(message.Headers);

                if (matchedRoute.Route is RouteAction)
                {
                    var action = (RouteAction)matchedRoute.Route;
                    await action.ProcessRouteAction(matchedRoute);
                    response = CreateSuccessResponse();
                }
                else if (matchedRoute.Route is RouteActionParam)
                {
                    var action = (RouteActionParam)matchedRoute.Route;
                    // A request with no body passes null to the action instead of calling the
                    // serializer.
                    await action.ProcessRouteAction(matchedRoute, DeserializeRequestBody(message, action.TRequestBody));
                    response = CreateSuccessResponse();
                }
                else if (matchedRoute.Route is RouteFunction)
                {
                    var function = (RouteFunction)matchedRoute.Route;
                    var data = await function.ProcessRouteFunction(matchedRoute);
                    // The route's declared response type, not the runtime type of data, is passed
                    // to the serializer.
                    response = CreateSuccessResponse(data, function.TResponseBody);
                }
                else if (matchedRoute.Route is RouteFunctionParam)
                {
                    var function = (RouteFunctionParam)matchedRoute.Route;
                    var data = await function.ProcessRouteFunction(matchedRoute, DeserializeRequestBody(message, function.TRequestBody));
                    response = CreateSuccessResponse(data, function.TResponseBody);
                }
                else
                {
                    // Reached for a route that is none of the four handled kinds.
                    response = CreateErrorResponse(HttpStatusCode.InternalServerError);
                }
            }
            catch(Exception ex)
            {
                var handledResponse = GetExceptionResponse(ex);
                // A bare throw rethrows the original exception with its stack trace.
                if (handledResponse == null) throw;
                return handledResponse;
            }

            return response;
        }

        private HttpResponse GetExceptionResponse(Exception ex)
        {
            // With no handler configured this yields null, which makes the caller rethrow.
            return _exceptionHandler?.GetExceptionResponse(this, ex);
        }

        protected object DeserializeRequestBody(HttpRequest req, Type type)
        {
            if (req.Body == null) return null;
            return _serializer.DeserializeObject(req.Body, type);
        }

        protected string SerializeResponseBody(object data, Type type)
        {
            // A function that returns null therefore produces a 200 with no body rather than a
            // serialized null.
            if (data == null) return null;
            return _serializer.SerializeObject(data, type);
        }

        protected HttpResponse CreateSuccessResponse()
        {
            return new HttpResponse
            {
                StatusCode = HttpStatusCode.OK,
                Headers = new Dictionary<string, string>(_defaultHeaders)
            };
        }

        protected HttpResponse CreateSuccessResponse(object data, Type type)
        {
            return new HttpResponse
            {
                StatusCode = HttpStatusCode.OK,
                Headers = new Dictionary<string, string>(_defaultHeaders),
                Body = SerializeResponseBody(data, type)
            };
        }

        protected HttpResponse CreateErrorResponse(HttpStatusCode status)
        {
            return new HttpResponse
            {
                StatusCode = status,
                Headers = new Dictionary<string, string>(_defaultHeaders)
            };
        }

        protected HttpResponse CreateErrorResponse(HttpStatusCode status, object data, Type type)
        {
            return new HttpResponse
            {
                StatusCode = status,
                Headers = new Dictionary<string, string>(_defaultHeaders),
                Body = SerializeResponseBody(data, type)
            };
        }

        /// <summary>
        /// T is the compile-time type, so CreateErrorResponse&lt;object&gt;(status, text)
        /// serializes text as object rather than as string.
        /// </summary>
        protected HttpResponse CreateErrorResponse<T>(HttpStatusCode status, T data)
        {
            return CreateErrorResponse(status, data, typeof(T));
        }
    }
}
