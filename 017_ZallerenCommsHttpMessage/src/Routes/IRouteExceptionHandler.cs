using System;

namespace Zalleren.Comms.HttpMessage.Routes
{
    /// <summary>
    /// Turns an exception thrown while processing a route into a response; null means not handled.
    /// </summary>
    public interface IRouteExceptionHandler
    {
        HttpResponse GetExceptionResponse(RouteTableMessageProcessor source, Exception ex);
    }
}
