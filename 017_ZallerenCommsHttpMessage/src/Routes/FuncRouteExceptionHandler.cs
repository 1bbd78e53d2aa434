/*
 * Adapts a delegate to IRouteExceptionHandler, so the mapping from an exception to a response can
 * be supplied as a lambda.
 */
using System;

namespace Zalleren.Comms.HttpMessage.Routes
{
    public class FuncRouteExceptionHandler : IRouteExceptionHandler
    {
        private readonly Func<RouteTableMessageProcessor, Exception, HttpResponse> _getExceptionResponse;

        public FuncRouteExceptionHandler(Func<RouteTableMessageProcessor, Exception, HttpResponse> getExceptionResponse)
        {
            _getExceptionResponse = getExceptionResponse;
        }

        /// <summary>
        /// Passes the processor and the exception straight to the delegate; a null result makes the
        /// processor rethrow.
        /// </summary>
        public HttpResponse GetExceptionResponse(RouteTableMessageProcessor source, Exception ex)
        {
            return _getExceptionResponse(source, ex);
        }
    }
}
